/*
 * Carries the target version, the Sortie flag, and WaitUntil, which defaults to DateTime.MinValue.
 */
using System;

namespace upgrade_db
{
    public class UpgradeDbArgs
    {
        public Version ToUpgradeVersion;

        public Boolean Sortie;

        public DateTime WaitUntil = DateTime.MinValue;

    }
}
