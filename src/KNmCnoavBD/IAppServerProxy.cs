/*
 * Declares the COM interface through which clients reach AppServerProxy's own calls: choosing the
 * server, logging in and the custom service requests. Set_Appserver has to come first, since the
 * channel every other call uses does not exist before it.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KNmCnoavBD       
{
    //Interfaz COM
    [ComVisible(true)]
    [Guid("637D7A41-40E9-4103-993C-199A4E55B41F")]
    public interface IAppServerProxy

    {
        void Set_Appserver(string pStServidor, string pStPuerto);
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
