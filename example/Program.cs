using System;
using System.Windows.Forms;

namespace sablona
{
    static class Program
    {
        // Example.exe "text of the notice" "download link"
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new FormInternetVystup(args[0], args[1]));
        }
    }
}
