/*
 * Filters one typed key for a WPF TextBox by a field kind code and a length limit, and inserts
 * separators as the user types. Kind 90 builds times with colons, kind 5 builds dates with slashes
 * and checks them, and kind 0 only limits length. A true result marks a key that should not go in
 * as typed, and any other kind accepts everything.
 */
using System;
using System.Windows.Controls;
using Microsoft.VisualBasic;


namespace RepartosNet
{
    public class Lkutil
    {
        public bool PantX(Control ctrl, int tipo, int lgth, string keyascii)
        {


            int l; int a;
            int j = 0; string s = "";

            switch (tipo)
            {
                case 90:
                    int KeyA = Strings.Asc(keyascii);
                    if (KeyA == 8)
                    {
                        return true;
                    }

                    if ((KeyA < Strings.Asc("0")) || (KeyA > Strings.Asc("9")))
                    {
                        System.Console.Beep();
                        return true;
                    }

                    switch (ctrl.GetType().ToString())
                    {

                        case "System.Windows.Controls.TextBox":
                            j = (ctrl as TextBox).SelectionStart;
                            s = (ctrl as TextBox).Text.Trim();
                            break;
                    }
                    // The caret position is read before the key lands, so at 2 or 5 a colon is
                    // appended first. Typing at caret 2 in "12" gives "12:", and the digit then
                    // goes in at position 3.
                    if ((j == 2) || (j == 5))
                    {
                        s = s + ":";
                        (ctrl as TextBox).Text = s.Trim();
                        (ctrl as TextBox).SelectionStart = (j + 1);
                    }

                    // A caret already at lgth means the field is full. With lgth 8, the caret
                    // after "12:30:45" is 8, so any further digit is refused with a beep.
                    if (j == lgth)
                    {
                        System.Console.Beep();
                        return true;
                    }

                    return false;

                case 5:
                    int KeyAscii = Strings.Asc(keyascii);
                    if (KeyAscii == 8)
                    {
                        return true;
                    }
                    // Non-digits are always refused in dates. The beep sounds only when the text,
                    // less any selected part the key would replace, already reaches lgth.
                    if ((KeyAscii < Strings.Asc("0")) || (KeyAscii > Strings.Asc("9")))
                    {
                        l = (ctrl as TextBox).Text.Trim().Length;

                        a = (ctrl as TextBox).SelectionLength;

                        if ((l - a) >= lgth)
                        {
                            System.Console.Beep();
                        }

                        return true;
                    }
                    switch (ctrl.GetType().ToString())
                    {

                        case "System.Windows.Controls.TextBox":
                            j = (ctrl as TextBox).SelectionStart;
                            s = (ctrl as TextBox).Text.Trim();
                            break;
                    }
                    if ((j == 2) || (j == 5))
                    {

                        s = s + "/";
                        (ctrl as TextBox).Text = s.Trim();
                        (ctrl as TextBox).SelectionStart = (j + 1);
                        return false;
                    }

                    // Once the text before this key has eight or more characters, such as
                    // "12/05/20", it is parsed with the current culture. A bad date clears the
                    // field, and either way the key is refused.
                    if (s.Trim().Length >= 8)
                    {
                        try
                        {

                            DateTime formaDate = DateTime.Parse(s.Trim());
                        }
                        catch
                        {
                            System.Windows.MessageBox.Show("Fecha no válida");
                            (ctrl as TextBox).Text = "";
                            (ctrl as TextBox).SelectionStart = 0;
                        }
                        return true;
                    }

                    return false;
                case 0:

                    s = (ctrl as TextBox).Text;

                    l = (ctrl as TextBox).Text.Trim().Length;

                    a = (ctrl as TextBox).SelectionLength;

                    // This is the length once the key replaces the selection. With lgth 10, ten
                    // characters and three selected, 10 - 3 = 7 is below the limit, so the key is
                    // accepted.
                    if ((l - a) >= lgth)
                    {
                        System.Console.Beep();
                        return true;
                    }
                    return false;
            }

            return false;
        }



    }


}
