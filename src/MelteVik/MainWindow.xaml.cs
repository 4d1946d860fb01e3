/*
 * Exports invoice lines, stock levels and customer details from the company's data files into
 * three semicolon-separated CSV files, and steers keystrokes in the two date boxes. At startup the
 * window locates the company and stores its directory, common suffix and name in RepartosNet.GB,
 * which every later file path is built from. An export run first reads the dealer code, the
 * article code list and the output folder from an XML file, then walks the records in the chosen
 * date range. Each record whose code is in the list becomes a line in the A file, and the run also
 * collects distinct customer codes and per-article unit totals. Those two lists then drive the B
 * stock file and the C customer file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;
using NSGUTIL;

namespace MelteVik
{
    /// <summary>
    /// Lógica de interacción para MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window 
    {
        /// <summary>
        /// Filled by LeerDatosXML and left empty when the XML file or its node is missing;
        /// TraspasarDatos stops with a message while any of these three is empty.
        /// </summary>
        private string rutaxml = "";        
        private string articulosxml = "";
        private string concesionarioxml = "";

        public MainWindow()
        {
            // Must run before Configuracion_General, which writes to Lblnamecompany, a control
            // that InitializeComponent creates.
            InitializeComponent();

            Configuracion_General();
            
        }

        private void BotConfig(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the configuration window is closed.
            Configuracion v = new Configuracion();
            v.ShowDialog();

        }

        private void Configuracion_General()
        {            
            NSGUTIL.Util g_nsutil = new NSGUTIL.Util();

            string direccion = "";
            string comun = "";
            string amap = "";
            string namemp = "";
            short emp = 0;            

            // Fills the ref locals; only the directory, common suffix and company name are carried
            // forward.
            g_nsutil.LocalizaEMpresa(ref emp, ref direccion, ref amap, ref comun, ref namemp);
            

            // These values are the prefixes and suffixes that TraspasarDatos and LeerDatosXML
            // combine into file paths, so they must be set before either runs.
            RepartosNet.GB.Direc = direccion;
            RepartosNet.GB.Comun = comun;
            RepartosNet.GB.Direc = direccion;
            RepartosNet.GB.Namem = namemp;

            Lblnamecompany.Text = RepartosNet.GB.Namem;

        }

        private void Botaceptar_Click(object sender, RoutedEventArgs e)
        {
            TraspasarDatos();
        }


        private void TraspasarDatos()
        {
            string datos_fecha_control = "";
            string datosfecha = "";
            string datosfactura = "";
            string datoscliente = "";
            string datoscodarticulo = "";
            string datosudarticulo = "";
            string datosimportesiniva = "";
            string datosbase = "";
            string datositem = "";
            string datosconvertir = "";
            string datostotal = "";
            string separador = ";";
            string codigotoxml = "";

            // Reloads the settings on every run, so the checks below see the current file
            // contents.
            LeerDatosXML();


            if (concesionarioxml.Equals(String.Empty))
            {
                MessageBox.Show("No hay datos del concesionario", "Atención"); return;
            }


            if (rutaxml.Equals(String.Empty))
            {
                MessageBox.Show("No ha establecido la ruta ", "Atención"); return;
            }
            if (articulosxml.Equals(String.Empty))
            {
                MessageBox.Show("no hay códigos asignados para identificarlos.", "Atención"); return;
            }

            // Entries in the articulos node are one per line; only CRLF breaks are turned into
            // separators, so a bare LF stays inside an entry.
            articulosxml = articulosxml.Replace("\r\n", "|");
            string[] listaarticulos = articulosxml.Split('|');

            List<string> listaid = new List<string>();
            List<Ventas> listaventas = new List<Ventas>();


            NSNFileControL.NSFile g_db = new NSNFileControL.NSFile();
            NSNFileControL.NSFile g_db_a = new NSNFileControL.NSFile();            
            // Both files are built as directory + name + common suffix + format, the same pattern
            // used later for the stock and customer files.
            g_db.OpenFile(RepartosNet.GB.Direc + "\\apunt" + RepartosNet.GB.Comun + RepartosNet.GB.DBformat, RepartosNet.GB.Direc);            
            g_db_a.OpenFile(RepartosNet.GB.Direc + "\\artic" + RepartosNet.GB.Comun + RepartosNet.GB.DBformat, RepartosNet.GB.Direc);            

            // filtro la fecha en asientos
            g_db.Filter("fecha => " + Cldfecha.Text + " and fecha <= " + Clhfecha.Text);            
            g_db.MoveFirst();
            int totalregistrosencontrados = g_db.RecordCount;
            // Gives the yymm of the end date; for example "31/03/24" gives "2403". It names the
            // three output files, such as A123_2403.CSV for dealer code 123.
            datos_fecha_control = cfecha(Clhfecha.Text, true);            


            string path_albaranes_csv = rutaxml + "\\A" + concesionarioxml + "_" + datos_fecha_control + ".CSV";
            string path_existencias_csv = rutaxml + "\\B" + concesionarioxml + "_" + datos_fecha_control + ".CSV";
            string path_clientes_csv = rutaxml + "\\C" + concesionarioxml + "_" + datos_fecha_control + ".CSV";
                        
            
            // Every writer below opens its file in append mode, so an older file with the same
            // name is deleted first; otherwise a repeated run would add its lines after the
            // previous ones.
            if (File.Exists(path_albaranes_csv))
            {
                File.Delete(path_albaranes_csv);
            }
            if (File.Exists(path_existencias_csv))
            {
                File.Delete(path_existencias_csv);
            }
            if (File.Exists(path_clientes_csv))
            {
                File.Delete(path_clientes_csv);
            }

            //Creo el fichero de albaranes
            while (g_db.Eof == false)
            {   
                // Records of type "R" or "Q" are skipped and never reach the lists or files.
                if (g_db.Fields["tipo"] != "R" && g_db.Fields["tipo"] != "Q")
                {
                    bool est = false;
                    // Linear search of the configured codes against the trimmed record code; the
                    // list entries themselves are not trimmed, so a code with stray spaces in the
                    // XML never matches.
                    for (int indice = 0; indice < listaarticulos.Count(); indice++)
                    {
                        codigotoxml = g_db.Fields["codigo"];
                        codigotoxml = codigotoxml.Trim();
                        if (codigotoxml.Equals(listaarticulos[indice]))
                        {
                            est = true; break;
                        }
                    }
                    if (est == true)
                    {

                        // Turns the two-digit year into four digits: a record date "15/03/24"
                        // gives "202403" here and "20240315" on the next line.
                        datos_fecha_control = "20" + cfecha(g_db.Fields["fecha"], true);
                        datosfecha = "20" + cfecha(g_db.Fields["fecha"], false);
                        datosfactura = g_db.Fields["numero factura"];
                        datositem = concesionarioxml;
                        datoscliente = g_db.Fields["codigo cliente"];
                        // Drops the first three characters of the customer code and any leading
                        // zeros; for example "0010045" becomes "0045" and then "45". A non-numeric
                        // remainder throws FormatException.
                        datosbase = Convert.ToString(Convert.ToInt32(datoscliente.Substring(3)));
                        double tarifaprecio = Convert.ToDouble(g_db.Fields["precio"]);
                        int uds = 0;

                        // preguntar por objetos o no
                        if (tarifaprecio == 0)
                        {
                            datosimportesiniva = "0";

                            // Looks up the article by code; if none is found the amount stays "0".
                            g_db_a.Filter("codigo del articulo = " + codigotoxml);

                            if (g_db_a.RecordCount > 0)
                            {
                                double unidades = g_db.Fields["uds"];
                                double preciocompra = g_db_a.Fields["Precio ult. compra"];
                                // For example 3 units at a purchase price of 2.456 give 7.368,
                                // rounded to 7.37.
                                double totalimportesiniva = Math.Round(unidades * preciocompra, 2);
                                datosimportesiniva = Convert.ToString( totalimportesiniva );
                            }                            
                            datosudarticulo = Convert.ToString( g_db.Fields["uds"]);
                            datoscodarticulo = Convert.ToString(g_db.Fields["uds"]);
                            datosconvertir = "0";
                            datostotal = datosimportesiniva;
                            uds = Convert.ToInt32(g_db.Fields["uds"]);
                        }
                        else
                        {
                            datosudarticulo = Convert.ToString(g_db.Fields["uds"]);
                            datoscodarticulo = "0";
                            datosimportesiniva = "0";
                            // The discount is the gross amount minus the net amount; for example
                            // udsxprecio 50 and importe sin iva 45 give 5, which is written as
                            // both the converted value and the total.
                            double descuento = Convert.ToDouble(g_db.Fields["udsxprecio"]) - Convert.ToDouble(g_db.Fields["importe sin iva"]);
                            datosconvertir = Convert.ToString(descuento);
                            datostotal = datosconvertir;
                            uds = Convert.ToInt32(g_db.Fields["uds"]);
                        }

                        //creo en el txt el albaran en el path asignado.                         
                        bool flag = true;
                        // Keeps each customer code once, in order of first appearance; this list
                        // decides which customers go into the C file.
                        for (int recorre = 0; recorre < listaid.Count; recorre++)
                        {                            
                            if (listaid[recorre].Equals( datoscliente))
                            {
                                flag = false; break;
                            }
                        }
                        if (flag)
                        {
                            listaid.Add(datoscliente);
                        }

                        bool comprobarexitencia = true;
                        // Adds the units to the article's running total, or starts a new entry, so
                        // the B file gets one line per article.
                        for (int g = 0; g < listaventas.Count; g++)
                        {
                            if (listaventas[g].codigoarticulo.Equals(codigotoxml))
                            {
                                listaventas[g].uds += uds;
                                comprobarexitencia = false;
                                break;
                            }
                            
                        }

                        if (comprobarexitencia)
                        {
                            listaventas.Add(new Ventas
                            {
                                codigoarticulo = codigotoxml,
                                uds = uds
                            });
                        }



                        

                        // Column order: year and month, full date, invoice number, dealer code,
                        // customer number, article code, units, the units-or-0 column, amount,
                        // discount, total.
                        string lineaalbaranes = datos_fecha_control + separador + datosfecha + separador + datosfactura + separador + datositem + separador + datosbase + separador + codigotoxml + separador + datosudarticulo + separador + datoscodarticulo + separador + datosimportesiniva + separador + datosconvertir + separador + datostotal;
                        // Opens, appends one line and closes the file again for each matching
                        // record.
                        using (StreamWriter outputFile = new StreamWriter(path_albaranes_csv, true))
                        {
                            outputFile.WriteLine(lineaalbaranes);
                            outputFile.Close();
                        }
                    }                        
                }
                g_db.MoveNext();
            }

            g_db.CloseDB();
            g_db_a.CloseDB();

            
            NSNFileControL.NSFile g_db_al = new NSNFileControL.NSFile();            
            // Stock is read from this file after the record loop, once per article collected in
            // listaventas.
            g_db_al.OpenFile(RepartosNet.GB.Direc + "\\aralm" + RepartosNet.GB.Comun + RepartosNet.GB.DBformat, RepartosNet.GB.Direc);


            //Creo fichero de existencias
            datoscliente = cfecha(Clhfecha.Text, false);
            for (int recorre = 0; recorre < listaventas.Count; recorre++)
            {                
                double datoexitencias = 0;
                // Only warehouse '01' is read; an article with no matching record reports 0 stock.
                g_db_al.Filter("codigo del artículo = " + listaventas[recorre].codigoarticulo + " and almacén = '01'");
                g_db_al.MoveFirst();
                if (g_db_al.RecordCount>0)
                {
                    datoexitencias = g_db_al.Fields["existencias"];
                }
                // Negative stock is written as 0.
                if (datoexitencias < 0)
                {
                    datoexitencias = 0;
                }

                // Columns: date, dealer code, article code, stock, units totalled over the range.
                string lineaexistencias = datoscliente + separador + concesionarioxml + separador + listaventas[recorre].codigoarticulo + separador + Convert.ToString(datoexitencias) + separador + Convert.ToString(listaventas[recorre].uds);

                using (StreamWriter outputFile = new StreamWriter(path_existencias_csv, true))
                {
                    outputFile.WriteLine(lineaexistencias);
                    outputFile.Close();
                }
            }
            g_db_al.CloseDB();


            NSNFileControL.NSFile g_db_cl = new NSNFileControL.NSFile();            
            g_db_cl.OpenFile(RepartosNet.GB.Direc + "\\ges10" + RepartosNet.GB.Comun + RepartosNet.GB.DBformat, RepartosNet.GB.Direc);
            
            // crear el fichero de clientes
            for (int recorre = 0; recorre < listaid.Count; recorre++)
            {
                string nombre = "";
                string direccion = "";
                string poblacion = "";
                string cp = "";
                string razonsocial = "";
                string nifcif = "";

                // A customer code with no matching record produces no line in the C file.
                g_db_cl.Filter("codigo = " + listaid[recorre]);
                g_db_cl.MoveFirst();
                if (g_db_cl.RecordCount > 0)
                {
                    nombre = g_db_cl.Fields["nombre"];
                    direccion = g_db_cl.Fields["direccion"];
                    poblacion = g_db_cl.Fields["poblacion"];
                    cp = g_db_cl.Fields["c.postal"];
                    razonsocial = g_db_cl.Fields["razon social"];
                    nifcif = g_db_cl.Fields["nif"];

                    // Same reduction as for the invoice lines, so customer numbers match between
                    // the A and C files.
                    string cod_cliente = Convert.ToString(Convert.ToInt32(listaid[recorre].Substring(3)));

                    // Address, town and postcode are written twice, once after the name and again
                    // after the tax number.
                    string lineaclientes = concesionarioxml + separador + cod_cliente + separador + nombre + separador + direccion + separador + poblacion + separador + cp + separador + razonsocial + separador + nifcif + separador + direccion + separador + poblacion + separador + cp;
                    using (StreamWriter outputFile = new StreamWriter(path_clientes_csv, true))
                    {
                        outputFile.WriteLine(lineaclientes);
                        outputFile.Close();
                    }
                }

                
            }
            g_db_cl.CloseDB();


            MessageBox.Show("Finalizado con Exito", "Nota");
          

        }


        private void LeerDatosXML()
        {
            // The settings file sits in the list subfolder of the company directory.
            string fichero = RepartosNet.GB.Direc + "\\list\\configteldezo.xml";
            if (File.Exists(fichero))
            {
                XmlDocument mxml = new XmlDocument();
                mxml.Load(fichero);
                // Only direct children of the root element are read; if a name appears more than
                // once, the last one wins.
                foreach (XmlNode nodeprincipal in mxml.DocumentElement.ChildNodes)
                {                    
                    if (nodeprincipal.Name.Equals("concesionario"))
                    {                        
                        concesionarioxml = nodeprincipal.InnerText;
                    }
                    if (nodeprincipal.Name.Equals("articulos"))
                    {                        
                        articulosxml = nodeprincipal.InnerText;
                    }
                    if (nodeprincipal.Name.Equals("ruta"))
                    {
                       rutaxml = nodeprincipal.InnerText;
                    }

                }
            }
        }

        /// <summary>
        /// Expects text of the form dd/mm/yy with at least eight characters and returns yymmdd, or
        /// yymm when fechacorta is true; for example "15/03/24" gives "240315" or "2403". Shorter
        /// text throws ArgumentOutOfRangeException.
        /// </summary>
        private string cfecha(string datosfecha, bool fechacorta)
        {
            string datos_fecha_control = datosfecha.Substring(6, 2) + datosfecha.Substring(3, 2) + datosfecha.Substring(0, 2);
            if (fechacorta)
            {
                datos_fecha_control = datos_fecha_control.Substring(0, 4);
            }
            return datos_fecha_control;
        }






        /// <summary>
        /// Accumulates the units of one article code across all matching records in the range.
        /// </summary>
        private class Ventas
        {
            public string codigoarticulo { get; set; }
            public int uds { get; set; }
        }

        /// <summary>
        /// Shared key handler for the start and end date boxes, which are named as the first and
        /// last controls for Mueve_Cursor.
        /// </summary>
        private void Cl_KeyDown(object sender, KeyEventArgs e)
        {

            TextBox campo = sender as TextBox;
            int xcar = 5;
            int maxcar = 8;
            int idc = Mueve_Cursor(sender, e, "Cldfecha", "Clhfecha");


            // A result of 1 or 100 means Mueve_Cursor has already dealt with the key, so nothing
            // more is done here.
            switch (idc)
            {
                case 1:
                    {
                        return;
                    }
                case 100:
                    {
                        return;
                    }
            }


            // control del cursor y validacion de fechas
            if (idc == 0)
            {
                // Strips the NumPad prefix so a keypad key reads like its main-row key, for
                // example NumPad5 becomes "5".
                string tecla = new KeyConverter().ConvertToString(e.Key).Replace("NumPad", "");
                RepartosNet.Lkutil g_utf = new RepartosNet.Lkutil();
                // If PantX returns true, the key is marked handled so the TextBox does not insert
                // it.
                bool xret = g_utf.PantX(campo, xcar, maxcar, tecla);
                if (xret == true)
                {
                    e.Handled = true;
                }                
            }                       
        }


        /// <summary>
        /// Classifies a key in a chain of text boxes: it returns 100 for Return in the last box, 1
        /// for keys it handles or leaves to the box, and 0 for other keys, which the caller
        /// validates. Return, Down and Tab move focus forward, and Up moves it back. Down in the
        /// last box and Up in the first are swallowed. Editing and paging keys return 1 without
        /// being marked handled, so the box still processes them. End and Home move the caret and
        /// also return 1. For any other key, text is cleared when the box reports an active
        /// selection with the caret at position 0, so typing there replaces the whole value.
        /// </summary>
        public static int Mueve_Cursor(object sender, KeyEventArgs e, string firstcontrol, string lastcontrol)
        {

            TextBox objeto = sender as TextBox;
            if (e.Key == Key.Return || e.Key == Key.Down || e.Key == Key.Tab)
            {
                if ((objeto.Name == lastcontrol) && (e.Key == Key.Down))
                {
                    e.Handled = true;
                    return 1;
                }
                else
                {
                    if ((objeto.Name == lastcontrol) && (e.Key == Key.Return))
                    {
                        e.Handled = true;
                        return 100;
                    }
                    else
                    {
                        // Focus moves from the element that raised the key, which may be a part
                        // inside the TextBox, to the next focusable control.
                        FrameworkElement elemento = e.OriginalSource as FrameworkElement;
                        e.Handled = true;
                        elemento.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                        return 1;
                    }
                }
            }
            else
            {
                if (e.Key == Key.Up)
                {
                    if (objeto.Name == firstcontrol)
                    {
                        e.Handled = true;
                        return 1;
                    }
                    else
                    {
                        FrameworkElement elemento = e.OriginalSource as FrameworkElement;
                        e.Handled = true;
                        elemento.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                        return 1;
                    }
                }
                else
                {

                    if (e.Key == Key.Delete || e.Key == Key.Back || e.Key == Key.Next || e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Next || e.Key == Key.Prior)
                    {
                        return 1;
                    }
                    else
                    {
                        if (e.Key == Key.End)
                        {
                            objeto.SelectionStart = objeto.Text.Length;
                            return 1;
                        }
                        else
                        {
                            if (e.Key == Key.Home)
                            {
                                objeto.SelectionStart = 0;
                                return 1;
                            }
                            else
                            {
                                // With the caret at the start, the old text is dropped before the
                                // key is validated and inserted.
                                if (objeto.IsSelectionActive)
                                {
                                    if (objeto.SelectionStart == 0)
                                    {
                                        objeto.Text = "";
                                    }
                                }
                                return 0;
                            }
                        }
                    }
                }
            }
        }

    }
}
