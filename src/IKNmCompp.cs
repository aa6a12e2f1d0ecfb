/*
 * Declares the COM-visible contract for the program-specific calls that KNmCompp forwards to the
 * remote service: channel setup, login, a generic call, SQL execution and several business
 * operations. The fixed Guid is the interface identifier that COM clients bind to.
 */
using System;

namespace KNmComppBD
{
    #region IKNmComppBD
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("B7A5A914-208E-483B-BCEF-B8DD124F9DF6")]
    public interface IKNmCompp
    {
        void Set_Appserver(string valueA, string valueB);
        Int32 ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
    #endregion
}
