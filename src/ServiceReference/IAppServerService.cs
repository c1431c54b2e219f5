namespace KGnTprocBD.ServiceReference {
    using System.CodeDom.Compiler;
    using System.ServiceModel;
    
    
    /// <summary>
    /// Representa un contrato de servicio con la infraestructura de comunicación de KactusWCF
    /// </summary>
    [GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKGnTprocWCF", SessionMode=SessionMode.Required)]
    public interface IAppServerService {
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKGnTprocWCF/AS_ApplyUpdatesResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/AS_GetRecords", ReplyAction="http://kactus/IKGnTprocWCF/AS_GetRecordsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/AS_DataRequest", ReplyAction="http://kactus/IKGnTprocWCF/AS_DataRequestResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKGnTprocWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/AS_GetParams", ReplyAction="http://kactus/IKGnTprocWCF/AS_GetParamsResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/AS_RowRequest", ReplyAction="http://kactus/IKGnTprocWCF/AS_RowRequestResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/AS_Execute", ReplyAction="http://kactus/IKGnTprocWCF/AS_ExecuteResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/ProgramLogin", ReplyAction="http://kactus/IKGnTprocWCF/ProgramLoginResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/Generic", ReplyAction="http://kactus/IKGnTprocWCF/GenericResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKGnTprocWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/ActualizarSalidas", ReplyAction="http://kactus/IKGnTprocWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKGnTprocWCF/BuscarPathProgramaArregloResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/GenerarRMT", ReplyAction="http://kactus/IKGnTprocWCF/GenerarRMTResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/AsignaEmpresa", ReplyAction="http://kactus/IKGnTprocWCF/AsignaEmpresaResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [OperationContractAttribute(Action="http://kactus/IKGnTprocWCF/EjecutarSQL", ReplyAction="http://kactus/IKGnTprocWCF/EjecutarSQLResponse")]
        [ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
