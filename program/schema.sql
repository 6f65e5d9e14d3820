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

-- Exercices clôturés (date de fin d'exercice de référence du PA temporel)
CREATE TABLE exercice (
    no_exercice bigint PRIMARY KEY,
    date_fin date NOT NULL
);

-- Magasins, collections, modèles et articles (un article par modèle, taille et magasin)
CREATE TABLE magasin (
    no_magasin bigint PRIMARY KEY,
    code_magasin integer NOT NULL
);
CREATE TABLE collection (
    no_collection bigint PRIMARY KEY,
    libelle varchar(60) NOT NULL
);
CREATE TABLE niveau1 (no_niveau1 bigint PRIMARY KEY, libelle varchar(60) NOT NULL);
CREATE TABLE niveau2 (no_niveau2 bigint PRIMARY KEY, libelle varchar(60) NOT NULL);
CREATE TABLE niveau3 (no_niveau3 bigint PRIMARY KEY, libelle varchar(60) NOT NULL);
CREATE TABLE niveau4 (no_niveau4 bigint PRIMARY KEY, libelle varchar(60) NOT NULL);
CREATE TABLE modele (
    no_modele bigint PRIMARY KEY,
    code_modele varchar(30) NOT NULL
);
CREATE TABLE critmod (
    no_critmod bigint PRIMARY KEY,
    no_modele bigint NOT NULL,
    no_niveau1 bigint,
    no_niveau2 bigint,
    no_niveau3 bigint,
    no_niveau4 bigint
);
CREATE TABLE libtaille (
    no_libtaille bigint PRIMARY KEY,
    libelle varchar(30) NOT NULL
);
CREATE TABLE article (
    no_article bigint PRIMARY KEY,
    no_critmod bigint NOT NULL,
    no_libtaille bigint NOT NULL,
    no_magasin bigint NOT NULL,
    pa numeric NOT NULL DEFAULT 0,
    pa_hc numeric NOT NULL DEFAULT 0,
    pamp numeric NOT NULL DEFAULT 0,
    stock integer NOT NULL DEFAULT 0
);

-- Mouvements de stock et bons de réception (flag_type jusqu'à 127 : mouvements, de 128 à 255 : réceptions)
CREATE TABLE entmvt (
    no_entmvt bigint PRIMARY KEY,
    code_ent bigint NOT NULL,
    flag_type integer NOT NULL,
    no_magasin bigint NOT NULL,
    no_collection bigint,
    date_ent date NOT NULL,
    keytlr bigint NOT NULL DEFAULT 0,
    maj integer NOT NULL DEFAULT 0,
    annulation boolean NOT NULL DEFAULT false
);
CREATE TABLE ligmvt (
    no_ligmvt bigint PRIMARY KEY,
    no_entmvt bigint NOT NULL
);
CREATE TABLE detmvt (
    no_detmvt bigint PRIMARY KEY,
    no_ligmvt bigint NOT NULL,
    no_article bigint NOT NULL,
    pa numeric NOT NULL DEFAULT 0,
    pa_hc numeric NOT NULL DEFAULT 0,
    qt_liv integer NOT NULL DEFAULT 0,
    t_flag_type integer NOT NULL,
    t_maj integer NOT NULL DEFAULT 0,
    t_datevaleur date,
    t_lastmodif timestamp NOT NULL DEFAULT now()
);

-- Ventes
CREATE TABLE entvte (
    no_entvte bigint PRIMARY KEY,
    no_magasin bigint NOT NULL,
    caisse integer NOT NULL,
    date_vte date NOT NULL
);
CREATE TABLE ligvte (
    no_ligvte bigint PRIMARY KEY,
    no_entvte bigint NOT NULL,
    keytlr bigint NOT NULL DEFAULT 0
);
CREATE TABLE detvte (
    no_detvte bigint PRIMARY KEY,
    no_ligvte bigint NOT NULL,
    no_article bigint NOT NULL,
    qt_vte integer NOT NULL,
    pamp numeric NOT NULL DEFAULT 0,
    maj integer NOT NULL DEFAULT 0,
    date_vte date,
    t_lastmodif timestamp NOT NULL DEFAULT now()
);

-- Transferts entre magasins : l'entête commun (mvtent), la part de chaque magasin (mvtmagasin), ses lignes et détails
CREATE TABLE mvtent (
    no_mvtent bigint PRIMARY KEY,
    politiqueprixcession integer NOT NULL DEFAULT 0
);
CREATE TABLE mvtmagasin (
    no_mvtmagasin bigint PRIMARY KEY,
    no_mvtent bigint NOT NULL,
    code_ent bigint NOT NULL,
    no_magasin bigint NOT NULL,
    no_magasinlien bigint,
    no_collection bigint,
    typeent integer NOT NULL,
    soustype integer NOT NULL DEFAULT 0,
    datevaleur date NOT NULL,
    keytlr bigint NOT NULL DEFAULT 0,
    maj integer NOT NULL DEFAULT 0,
    annulation boolean NOT NULL DEFAULT false,
    coef_pa numeric NOT NULL DEFAULT 1
);
CREATE TABLE mvtlig (
    no_mvtlig bigint PRIMARY KEY,
    no_mvtmagasin bigint NOT NULL,
    no_critmod bigint NOT NULL
);
CREATE TABLE mvtdet (
    no_mvtdet bigint PRIMARY KEY,
    no_mvtlig bigint NOT NULL,
    no_article bigint NOT NULL,
    qt_mvt integer NOT NULL,
    t_sens integer NOT NULL,
    paht numeric NOT NULL DEFAULT 0,
    pcf numeric NOT NULL DEFAULT 0,
    pvht numeric NOT NULL DEFAULT 0,
    manuel integer NOT NULL DEFAULT 0,
    t_typeent integer NOT NULL,
    t_soustype integer NOT NULL DEFAULT 0,
    t_maj integer NOT NULL DEFAULT 0,
    t_datevaleur date,
    t_lastmodif timestamp NOT NULL DEFAULT now()
);
CREATE TABLE facture (
    no_facture bigint PRIMARY KEY,
    t_annulation boolean NOT NULL DEFAULT false
);
CREATE TABLE mvtmagasinfacture (
    no_mvtmagasin bigint NOT NULL,
    no_facture bigint NOT NULL
);
