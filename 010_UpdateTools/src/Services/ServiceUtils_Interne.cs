/*
 * Starts, stops and waits for Windows services, either by name or for each entry in a list,
 * logging each action. It also finds a service's name from the file name of its executable in the
 * registry. Start and stop ask for a change only when the service is not already in or moving to
 * the target state, then wait up to 90 seconds. WaitForStatus throws a timeout exception once that
 * limit passes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace upgrade_db
{
    public static class ServiceUtils_Interne
    {
        public static void StartService(List<ServiceInfos> repServices) {
            
		    foreach(ServiceInfos Svc in repServices) {
			    ServiceUtils_Interne.StartService(Svc.ServiceName);
		    }
	    }
	    public static void StartService(String Service) {
		    UpgradeDb.log.Log("Contrôle Start " + Service);
		    
		    using (ServiceController srv = new ServiceController(Service)) {
			    // démarrrage des services
			    if (srv.Status == ServiceControllerStatus.Running) {
				    UpgradeDb.log.Log("Service " + Service + " déjà en fonction");
			    } else {
				    // A service that is already starting is not asked to start again; the method
				    // only waits for Running.
				    if (srv.Status != ServiceControllerStatus.StartPending) {
					    UpgradeDb.log.Log("Service " + Service + " start");
					    srv.Start();
				    }
				    srv.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 1, 30));
			    }
		    }
	    }
        public static void StopService(List<ServiceInfos> repServices) {

	        foreach(ServiceInfos Svc in repServices) {
		        ServiceUtils_Interne.StopService(Svc.ServiceName);
	        }
        }
        public static void StopService(String Service) {
		    UpgradeDb.log.Log("Contrôle Stop " + Service);
		    
		    using (ServiceController srv = new ServiceController(Service)) {
			    // Arrêt des services
			    if (srv.Status == ServiceControllerStatus.Stopped) {
				    UpgradeDb.log.Log("Service " + Service + " déjà à l'arrêt");
			    } else {
				    if (srv.Status != ServiceControllerStatus.StopPending) {
					    UpgradeDb.log.Log("Arrête du " + Service);
					    srv.Stop();
				    }
				    srv.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 1, 30));
                    // Adds one more second after Stopped is reached before returning.
                    Thread.Sleep(1000);
			    }
		    }
	    }
        /// <summary>
        /// Sends no stop request; it only waits, for up to 30 minutes, for the service to reach
        /// Stopped.
        /// </summary>
        public static void WaitStop(String Service)
        {
            using (ServiceController srv = new ServiceController(Service))
            {
                srv.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 30, 0));
            }
        }
        public static void WaitStop(List<ServiceInfos> repServices)
        {

            foreach (ServiceInfos Svc in repServices)
            {
                ServiceUtils_Interne.WaitStop(Svc.ServiceName);
            }
        }


        public static String GetRepService()
        {
            String pRegKey = @"SYSTEM\CurrentControlSet\Services";

            using (RegistryKey mainkey = Registry.LocalMachine)
            {
                using (RegistryKey subkey = mainkey.OpenSubKey(pRegKey))
                {
                    // Each subkey under Services is one service, and its key name is the service
                    // name returned below.
                    foreach (String myKeyName in subkey.GetSubKeyNames())
                    {
                        using (RegistryKey valkey = subkey.OpenSubKey(myKeyName))
                        {
                            Object oFile = valkey.GetValue("ImagePath");
                            if (oFile == null)
                                continue;

                            String sFile = oFile.ToString();
                            // chemin de l'exécutable, sans guillemets ni arguments
                            int finExe = sFile.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                            if (finExe >= 0)
                                sFile = sFile.Substring(0, finExe + 4).TrimStart('"');
                            // Paths with invalid characters are skipped because Path.GetFileName
                            // would reject them.
                            if (sFile.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                                continue;

                            // The comparison ignores case through ToLower. An empty string is
                            // returned when no service matches.
                            if (Path.GetFileName(sFile).ToLower() == "polarisrepservice.exe")
                            {
                                return Path.GetFileName(valkey.Name);
                            }
                        }
                    }
                }
            }
            return "";
        }

    }
}
