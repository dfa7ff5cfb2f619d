/*
 * Declares the COM-visible contract, under a fixed GUID, that KGnPergu exposes for login, generic
 * requests, server date lookup and SQL execution.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KGnPerguBD
{
    [ComVisible(true), Guid("CFC653A4-C52D-4D54-B129-87F754E1B4E2")]
    public interface IKGnPergu
    {
        void Set_Appserver(string servidor, string puerto);
        /// <summary>
        /// Arrays arrive as object so COM variants can be passed; the implementation casts them to
        /// object[] before calling the service.
        /// </summary>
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
