/*
 * Settings for one upgrade: the new version, paths that default to empty strings, and install
 * flags. Getx64 asks a helper whether the operating system is 64-bit.
 */
using System;

namespace upgrade_db
{
    public class UpgradeParams
    {
        public Version NewVersion;
        public Boolean DeleteSetupAfter;
        public Boolean IsMinorInstall;
        public Boolean Getx64()
        {
            return TemplateObjet.OsVersionHelper.Is64BitOperatingSystem();
        }
        public String CurrentPgPath="";
        public String NewPgPath="";
        public String SetupPath="";
        public Boolean HaveToInstall=true;

    }

}
