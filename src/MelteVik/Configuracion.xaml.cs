/*
 * Shows the settings window, fills its fields from an XML file when it is built, and writes them
 * back only when Aceptar is pressed. The file sits in the list subfolder of GB.Direc, so that
 * folder must be set before the window opens. The route button fills its field from a folder
 * picker.
 */
using System.Windows;

using System.IO;
using System.Xml;
using System.Windows.Forms;
using RepartosNet;

namespace MelteVik
{
    /// <summary>
    /// Lógica de interacción para Configuracion.xaml
    /// </summary>
    public partial class Configuracion : Window
    {
        public Configuracion()
        {
            InitializeComponent();
            Configuracion_General();
        }

      
        void BotAceptar(object sender, RoutedEventArgs e)
        {
            GuardarDatos();
            this.Close();
        }

        void BotSalir(object sender, RoutedEventArgs e)
        {
            // Closes without saving, so any edits made in the window are lost.
            this.Close();
        }

        private void GuardarDatos()
        {

            // XmlWriter.Create replaces any existing file, so every save writes all three values,
            // trimmed, under one root element.
            string fichero = GB.Direc + @"\list\configteldezo.xml";

            using (XmlWriter writer = XmlWriter.Create(fichero))
            {
                writer.WriteStartElement("configuracion_teldezo");

                writer.WriteElementString("concesionario", Clconcesionario.Text.Trim());
                writer.WriteElementString("ruta", Clruta.Text.Trim());
                writer.WriteElementString("articulos", Clarticulos.Text.Trim());
                writer.WriteEndElement();

                writer.Flush();
            }
        }

        private void LeerDatos()
        {
            string fichero = GB.Direc + @"\list\configteldezo.xml";

            // With no file yet, the fields keep their empty defaults.
            if (File.Exists(fichero))
            {
                //Initiate XmlDocument
                XmlDocument doc = new XmlDocument();
                //Load the file
                doc.Load(fichero);

                //Read the elements in the document
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    // Children are matched by name, so their order does not matter and unknown
                    // elements are ignored.
                    if (node.Name.Equals("concesionario"))
                    {
                        Clconcesionario.Text = node.InnerText;
                    }

                    if (node.Name.Equals("articulos"))
                    {
                        Clarticulos.Text = node.InnerText;
                    }

                    if (node.Name.Equals("ruta"))
                    {
                        Clruta.Text = node.InnerText;
                    }
                }
            }
        }

       
        private void Configuracion_General()
        {
            LeerDatos();
        }

        private void BotRuta(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            // Only an OK result changes the route; cancelling keeps the current text.
            if (folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                Clruta.Text = folderBrowserDialog1.SelectedPath;
        }
    }
}
