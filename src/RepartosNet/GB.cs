/*
 * Holds application-wide static state (working folder paths, a name, an integer flag, message
 * texts and an answer code) that any window reads without creating an instance.
 */
using System.Windows.Forms;
using System.Data.OleDb;


namespace RepartosNet
{
    class GB
    {
        public static string DBformat = ".nsd";
        /// <summary>
        /// Each property below reads and writes one of these fields, so setting Direc and assigning
        /// _direc change the same value. All start empty, and Configuracion builds its settings
        /// file path from Direc.
        /// </summary>
        public static string _direc = string.Empty;
        public static string _comun = string.Empty;
        public static string _direx = string.Empty;
        public static string _namem = string.Empty;
        public static int _doit = 0;

        public static string MsgError { get; set; }
        public static string MsgError2 { get; set; }
        public static int MsgAnswer { get; set; }
        public static string LicenciaZalterio { get; set; }

        //Directorios de tabajo
        public static string Direc
        {
            get { return _direc; } set { _direc = value; }
        }

        public static string Direx
        {
            get { return _direx; } set { _direx = value; }
        }

        public static string Namem
        {
            get { return _namem; } set { _namem = value; }
        }

        public static string Comun
        {
            get { return _comun; } set { _comun = value; }
        }



        public static int Doit

        {
            get { return _doit; } set { _doit = value; }
        }



    }
}
