namespace KNmRinfcBD.ServiceReference {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmRinfcWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmRinfcWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmRinfcWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmRinfcWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmRinfcWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmRinfcWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/AS_GetParams", ReplyAction="http://kactus/IKNmRinfcWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmRinfcWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/AS_Execute", ReplyAction="http://kactus/IKNmRinfcWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/ProgramLogin", ReplyAction="http://kactus/IKNmRinfcWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
     
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/Generic", ReplyAction="http://kactus/IKNmRinfcWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmRinfcWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmRinfcWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmRinfcWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/GenerarRMT", ReplyAction="http://kactus/IKNmRinfcWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmRinfcWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmRinfcWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
               
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/Procesar", ReplyAction="http://kactus/IKNmRinfcWCF/ProcesarResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmRinfcWCF/Progreso", ReplyAction="http://kactus/IKNmRinfcWCF/ProgresoResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError);
    }
}
