/*
 * COM-visible contract, fixed by its Guid, that COM clients use to reach the remote operations.
 * Set_Appserver supplies the server and port the other calls depend on. Data crosses as object
 * parameters so that COM variants holding arrays can pass through, and results come back through
 * out parameters and int return codes.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KNmRinfcBD
{
    [ComVisible(true), Guid("91620E38-65DE-4CED-BF1B-2B776669B287")]    
    public interface IAppServerBridge
    {
         void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(object p_data_in,out object p_data_out,out  string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int Procesar(object pDataIn, out object pDataOut, out  string pStError);
        int Progreso(object pDataIn, out object pDataOut, out  string pStError);
    }

 
}
