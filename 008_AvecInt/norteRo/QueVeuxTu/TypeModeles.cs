using System;

namespace norteRo.QueVeuxTu
{
    /// <summary>
    /// Types de modèles (modele.flag)
    /// </summary>
    [Flags]
    public enum TypeModeles
    {
        tmSoftwareProduct = 1 << 0
    }
}
