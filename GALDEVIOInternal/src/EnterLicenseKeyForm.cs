/*
 * Modal prompt for a license key. The OK and Cancel buttons close it through their dialog results,
 * and the caller then reads EnteredKey, which trims surrounding whitespace. The two link buttons
 * open web pages through OpenURL, which shows a message naming the address when launching it
 * throws.
 */
using System;

using System.Windows.Forms;

namespace GALDEVIOInternal
{
    public partial class EnterLicenseKeyForm : Form
    {
        public EnterLicenseKeyForm()
        {
            InitializeComponent();
        }
       public String EnteredKey
        {
            get
            {
                return textBox1.Text.Trim();
            }
            set
            {
             textBox1.Text = value;
            }
        }
       /// <summary>
       /// Write-only: a non-empty value pops up at once in its own message box, not on the form;
       /// null or empty does nothing.
       /// </summary>
       public string Prompt
       {
           set
           {
               if(!String.IsNullOrEmpty(value))
               {
                    MessageBox.Show(value,"Belrovel Project Analyzer");
               }
           }
       }
       /// <summary>
       /// Returns early when the clipboard holds no text, so a typed key survives.
       /// </summary>
       private void button1_Click(object sender, EventArgs e)
       {
           if (!Clipboard.ContainsText())
           {
               return;
           }

           textBox1.Text = Clipboard.GetText().Trim();
       }

       

       public static void OpenOrderURL()
       {
           OpenURL("http://www.belrovel.example/galdevio_order.php");
       }


       public static void OpenURL(string url)
       {
           try
           {
               System.Diagnostics.Process.Start(url);
           }
           catch
           {
               MessageBox.Show("Use your web browser and navigate to " + url);

           }
       }

       private void btnGetKey_Click(object sender, EventArgs e)
       {
           OpenURL("http://www.belrovel.example/license.php?prod=galdevio");
       }

       private void btnBuyKey_Click(object sender, EventArgs e)
       {
           OpenOrderURL();
       }

       private void EnterLicenseKeyForm_Load(object sender, EventArgs e)
       {

       }
  }
}
