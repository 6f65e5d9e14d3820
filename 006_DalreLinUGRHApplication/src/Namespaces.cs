// Espaces de noms que les fichiers importent sans en utiliser de type
namespace RepMetier.MetierSage { }
namespace RepMetier.MetierCompteur { }
namespace RepMetier.MetierPlug.Arguments { }
namespace RepMetier.MetierSocieteProperty { }
namespace RepMetier.Tools { }
namespace RepMetier.GestionTache.Types { }
namespace RepMetier.MetierStarter { }
