/*
 * Declares the COM-visible contract that KRlMotre implements. Set_Appserver builds the WCF
 * channel, and the other members pass their arguments to the service. Parameters typed object let
 * COM callers pass variant arrays, which the implementation casts to object[].
 */
using System;
using System.Runtime.InteropServices;

namespace KRlMotreBD
{
    [ComVisible(true), Guid("4C2C3BFC-7FE6-44CB-B2E9-35CCAE13E945")]
    public interface IKRlMotre
    {
        void Set_Appserver(string valueA, string valueB);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
