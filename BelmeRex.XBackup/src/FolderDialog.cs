/*
 * Shows the folder browser nested in FolderNameEditor, reachable because this class derives from
 * it; DisplayDialog sets the prompt and shows the browser, then Path reads the chosen folder.
 */
using System.Windows.Forms;

namespace BelmeRex.XBackup
{
    public class FolderDialog : System.Windows.Forms.Design.FolderNameEditor
    {
        FolderBrowser fDialog = new System.Windows.Forms.Design.FolderNameEditor.FolderBrowser();
        public FolderDialog()
        { 
        }
        
        public System.Windows.Forms.DialogResult DisplayDialog()
        {
            return this.DisplayDialog("请选择一个文件夹");
        }

        public System.Windows.Forms.DialogResult DisplayDialog(string description)
        {
            fDialog.Description = description;
            return fDialog.ShowDialog();
        }
        ~FolderDialog()
        {
            // Runs only at finalization, so the browser stays alive for this object's whole
            // lifetime.
            fDialog.Dispose();
        }
        public string Path
        {
            get
            {
                return fDialog.DirectoryPath;
              
            }
        }

    }
}
