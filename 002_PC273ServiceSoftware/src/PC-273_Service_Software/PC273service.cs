/*
 * Runs as the Windows service PC-273. OnStart builds a PCI273 and starts its polling thread.
 * OnStop waits for that thread to finish and then drops the reference, so a later start builds a
 * fresh instance.
 */
using System.ServiceProcess;
using Microsoft.Win32;

namespace PCI273service
{
    public class PC273service : System.ServiceProcess.ServiceBase
    {
        public PC273service()
        {
            InitializeComponent();
        }

        PCI273 pci273;

        protected override void OnStart(string[] args)
        {
            pci273 = new PCI273();
            pci273.Start();
        }

        protected override void OnStop()
        {
            pci273.Close();
            pci273 = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.ServiceName = "PC-273";
        }

     }
}
