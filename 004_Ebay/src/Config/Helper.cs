/*
 * Wraps Windows Forms message boxes shown over an owner form. ErrorBox passes an exception's
 * message through MessageBox with a fixed caption, an error icon and an OK button.
 */
using System;
using System.Windows.Forms;

namespace Ebay.Config
{
    class Helper
    {
        public static DialogResult MessageBox(Form owner, string text, string caption = null, MessageBoxIcon icon = MessageBoxIcon.Asterisk, MessageBoxButtons buttons = MessageBoxButtons.OK)
        {
            DialogResult result = DialogResult.None;
            if (caption == null)
            {
                // When no caption is given, the owner form's title is used, so owner must not be
                // null on this path.
                caption = owner.Text;
            }
            result = System.Windows.Forms.MessageBox.Show(owner, text, caption, buttons, icon);
            return result;
        }
        public static DialogResult ErrorBox(Form owner, Exception e)
        {
            DialogResult result = DialogResult.OK;
            result = MessageBox(owner, e.Message, "Błąd", MessageBoxIcon.Error, MessageBoxButtons.OK);
            return result;
        }

    }
}
