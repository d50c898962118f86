using System;
using KFdLicevBD;
namespace Ejemplo
{
    /// <summary>
    /// Does the legacy client's part: Set_Appserver host:port path, ProgramLogin user, the
    /// server's date, then Dispose.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var licev = new KFdLicev();
            licev.Set_Appserver(args[0], args[1]);
            object pDataOUT;
            string pStError;
            int codigo = licev.ProgramLogin(new object[] { args[2] }, out pDataOUT, out pStError);
            var datos = pDataOUT as object[];
            Console.WriteLine("ProgramLogin: {0} datos: {1} error: {2}", codigo, datos == null ? "" : string.Join(", ", datos), pStError);
            if (codigo == 0) { Console.WriteLine("Fecha del servidor: " + licev.BuscarFechaServidor()); }
            licev.Dispose();
        }
    }
}
