/*
 * Stand-in for the suite's NSGUTIL component, which locates the company the user works in. It
 * reads empresa.ini in the program's folder, lines clave=valor with the keys empresa, direccion,
 * amap, comun and nombre. A relative direccion is taken from the program's folder. With no file,
 * or a key missing, the refs stay as they came.
 */
using System;
using System.IO;

namespace NSGUTIL
{
    public class Util
    {
        public void LocalizaEMpresa(ref short emp, ref string direccion, ref string amap, ref string comun, ref string namemp)
        {
            string carpeta = AppDomain.CurrentDomain.BaseDirectory;
            string fichero = Path.Combine(carpeta, "empresa.ini");

            if (!File.Exists(fichero))
            {
                return;
            }

            foreach (string linea in File.ReadAllLines(fichero))
            {
                int igual = linea.IndexOf('=');
                if (igual < 0)
                {
                    continue;
                }
                string valor = linea.Substring(igual + 1).Trim();

                switch (linea.Substring(0, igual).Trim().ToLowerInvariant())
                {
                    case "empresa":
                        emp = short.Parse(valor);
                        break;
                    case "direccion":
                        direccion = Path.Combine(carpeta, valor);
                        break;
                    case "amap":
                        amap = valor;
                        break;
                    case "comun":
                        comun = valor;
                        break;
                    case "nombre":
                        namemp = valor;
                        break;
                }
            }
        }
    }
}
