// Espaces de noms importés par les fichiers de la partie, qui n'y prennent rien
namespace RepMetier.CMetier { }
namespace RepMetier.DL.DLAnaclpretrait { }
