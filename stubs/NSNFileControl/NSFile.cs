/*
 * Stand-in for the suite's data-file component. A table file is UTF-8 text, fields separated by
 * ';', its first line the field names. A name with the suffix :N is a number field, read as double
 * in the invariant culture; every other field is text. Filter selects the records that meet every
 * condition "campo operador valor" joined by " and ", with the operators =, => and <=.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NSNFileControL
{
    public class NSFile
    {
        private List<Dictionary<string, object>> registros = new List<Dictionary<string, object>>();
        private List<Dictionary<string, object>> seleccion = new List<Dictionary<string, object>>();
        private int posicion = 0;

        public void OpenFile(string path, string folder)
        {
            string[] lineas = File.ReadAllLines(path, Encoding.UTF8);
            string[] campos = lineas[0].Split(';');

            registros = new List<Dictionary<string, object>>();
            foreach (string linea in lineas.Skip(1).Where(l => l.Trim().Length > 0))
            {
                string[] valores = linea.Split(';');
                Dictionary<string, object> registro = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < campos.Length; i++)
                {
                    string valor = i < valores.Length ? valores[i] : "";
                    if (campos[i].EndsWith(":N"))
                    {
                        registro[campos[i].Substring(0, campos[i].Length - 2)] = double.Parse(valor, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        registro[campos[i]] = valor;
                    }
                }
                registros.Add(registro);
            }
            seleccion = registros;
            posicion = 0;
        }

        public void Filter(string expression)
        {
            IEnumerable<Dictionary<string, object>> filtrados = registros;
            foreach (string condicion in expression.Split(new[] { " and " }, StringSplitOptions.None))
            {
                Match m = Regex.Match(condicion.Trim(), @"^(.+?)\s*(=>|<=|=)\s*(.*)$");
                string campo = m.Groups[1].Value;
                string operador = m.Groups[2].Value;
                string valor = m.Groups[3].Value.Trim('\'');
                filtrados = filtrados.Where(r => Cumple(Comparar(r[campo], valor), operador));
            }
            seleccion = filtrados.ToList();
            posicion = 0;
        }

        private static int Comparar(object dato, string valor)
        {
            if (dato is double)
            {
                return ((double)dato).CompareTo(double.Parse(valor, CultureInfo.InvariantCulture));
            }
            DateTime fechadato, fechavalor;
            if (DateTime.TryParseExact((string)dato, "dd/MM/yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fechadato)
                && DateTime.TryParseExact(valor, "dd/MM/yy", CultureInfo.InvariantCulture, DateTimeStyles.None, out fechavalor))
            {
                return fechadato.CompareTo(fechavalor);
            }
            return string.CompareOrdinal((string)dato, valor);
        }

        private static bool Cumple(int comparacion, string operador)
        {
            switch (operador)
            {
                case "=>":
                    return comparacion >= 0;
                case "<=":
                    return comparacion <= 0;
                default:
                    return comparacion == 0;
            }
        }

        public void MoveFirst()
        {
            posicion = 0;
        }

        public void MoveNext()
        {
            posicion++;
        }

        public bool Eof
        {
            get { return posicion >= seleccion.Count; }
        }

        public int RecordCount
        {
            get { return seleccion.Count; }
        }

        public Dictionary<string, dynamic> Fields
        {
            get { return seleccion[posicion]; }
        }

        public void CloseDB()
        {
            registros = new List<Dictionary<string, object>>();
            seleccion = registros;
            posicion = 0;
        }
    }
}
