using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Browse;

namespace Ventes
{
	/// <summary>
	/// Description résumée de ListeVentesNF525.
	/// 
	/// Important : si vous déplacez cette classe ou si vous renommez un espace de noms associé,
	///	vous devez exécuter l'outil ResX File Converter sur tous les fichiers
	///	ayant une extension .resx dans ce projet. Sinon, ils ne pourront pas se charger de façon dynamique.
	/// </summary>
	public partial class ListeVentesNF525 : AvForm.VForm
	{
        #region Clases _Ligne (LIGVTE)
        private class _Ligne
        {
            public String No_LigVte = "";
            /// <summary>
            /// Created empty for each instance, so a _Ligne may hold zero or more _Reg entries and
            /// adding needs no null check.
            /// </summary>
            public List<_Reg> Regs = new List<_Reg>();
        }
        #endregion

        #region Clases _Reg (REGLVTE)
        private class _Reg
        {
            public decimal Rg;
            /// <summary>
            /// Type starts as an empty string rather than null, while Rg starts at zero.
            /// </summary>
            public String Type = "";
        }
        #endregion
    }
}
