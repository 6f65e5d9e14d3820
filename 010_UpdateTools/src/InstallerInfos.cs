/*
 * Holds one installer's file name, its major version text, whether it is deleted after installing,
 * and whether it targets 64-bit.
 */
using System;

namespace upgrade_db
{
    public class InstallerInfos
    {
        public string FileName;

        public string MajorVersion;

        public Boolean DeleteAfterInstall;

        public Boolean Is64Bits;

        public InstallerInfos(string FileName,string MajorVersion,Boolean DeleteAfterInstall,Boolean Is64Bits)
        {
            this.FileName=FileName;
            this.MajorVersion=MajorVersion;
            this.DeleteAfterInstall=DeleteAfterInstall;
            this.Is64Bits=Is64Bits;
        }

    }



}
