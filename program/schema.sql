-- Schéma de la base Polaris

-- Utilisateurs, profils et droits
CREATE TABLE profil (
    no_profil integer PRIMARY KEY,
    libelle varchar(60) NOT NULL,
    tous_droits boolean NOT NULL DEFAULT false
);
CREATE TABLE profil_droit (
    no_profil integer NOT NULL REFERENCES profil,
    droit varchar(60) NOT NULL
);
CREATE TABLE utilisateur (
    username varchar(60) PRIMARY KEY,
    no_profil integer NOT NULL REFERENCES profil
);
INSERT INTO profil (no_profil, libelle, tous_droits) VALUES (1, 'Administrateur', true);
INSERT INTO utilisateur (username, no_profil) VALUES ('admin', 1);

-- Tâches planifiées : paramètres et dernier résultat
CREATE TABLE crontache (
    tache varchar(200) PRIMARY KEY,
    plugin varchar(100) NOT NULL,
    args text,
    derniere_execution timestamp,
    resultat text,
    erreur boolean
);

-- Passages des compteurs des magasins, par heure et capteur : entrées positives, sorties négatives
CREATE TABLE compterpassage (
    no_magasin bigint NOT NULL,
    idmachine integer NOT NULL,
    idcapteur integer NOT NULL,
    date date NOT NULL,
    heure timestamp NOT NULL,
    passage integer NOT NULL,
    sens integer NOT NULL,
    quarantaine integer NOT NULL DEFAULT 0,
    PRIMARY KEY (no_magasin, idmachine, idcapteur, heure)
);
