/*
 * Holds a static credits text listing names, one per line, separated by CRLF breaks.
 */
namespace LorbeTor
{
    public class Credits
    {

        public static string Text = "Piotr Przykładowy\r\nAnna Testowa\r\nJan Wzorcowy\r\nKatarzyna Próbna\r\nMarek Fikcyjny\r\nZofia Umowna\r\nAdam Zmyślony";
    }
}
