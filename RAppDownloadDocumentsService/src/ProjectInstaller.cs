/*
 * Registers the service executable as the Windows service named RApp, running under LocalSystem
 * with automatic start. RunInstaller(true) lets the install tooling find this class. After
 * installation the AfterInstall handler starts the service right away, so no reboot or manual
 * start is needed.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace RAppDownloadDocumentsService
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private IContainer components = null;
        private ServiceProcessInstaller serviceProcessInstaller1;
        private ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }
        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            using (ServiceController sc = new ServiceController(serviceInstaller1.ServiceName))
            {
                sc.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.serviceProcessInstaller1 = new ServiceProcessInstaller();
            this.serviceInstaller1 = new ServiceInstaller();
            this.serviceProcessInstaller1.Account = ServiceAccount.LocalSystem;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;
            this.serviceInstaller1.Description = "RApp service used to download the final signed documents";
            this.serviceInstaller1.ServiceName = "RApp";
            this.serviceInstaller1.StartType = ServiceStartMode.Automatic;
            this.serviceInstaller1.AfterInstall += new InstallEventHandler(this.serviceInstaller1_AfterInstall);
            this.Installers.AddRange(new Installer[] {
                this.serviceProcessInstaller1,
                this.serviceInstaller1});
        }
    }
}
