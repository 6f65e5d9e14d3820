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

-- Magasins, collections, modèles, articles et ventes (tables communes avec la partie 008)
CREATE TABLE magasin (
    no_magasin bigint PRIMARY KEY, code_magasin integer NOT NULL, nom varchar(60), no_societe bigint, no_pays bigint, no_monnaies bigint,
    adresse1 varchar(60), adresse2 varchar(60), code_postal varchar(10), ville varchar(60), tel1 varchar(20), tel2 varchar(20),
    quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE collection (no_collection bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE niveau1 (no_niveau1 bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE niveau2 (no_niveau2 bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE niveau3 (no_niveau3 bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE niveau4 (no_niveau4 bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE modele (
    no_modele bigint PRIMARY KEY, code_modele varchar(40), libelle varchar(120), no_marque bigint DEFAULT 16384,
    no_categorie1 bigint DEFAULT 16384, no_categorie2 bigint DEFAULT 16384, no_categorie3 bigint DEFAULT 16384, no_categorie4 bigint DEFAULT 16384,
    no_classification bigint DEFAULT 16384, no_groupe_taxe bigint, flag integer NOT NULL DEFAULT 0, poids integer, volume integer[], ecotaxeht numeric(12,5),
    zonage varchar(40), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE critmod (
    no_critmod bigint PRIMARY KEY, no_modele bigint, no_niveau1 bigint DEFAULT 16384, no_niveau2 bigint DEFAULT 16384, no_niveau3 bigint DEFAULT 16384,
    no_niveau4 bigint DEFAULT 16384, no_collection bigint DEFAULT 16384, no_saison bigint DEFAULT 16384, no_sequencephoto bigint, zonage varchar(40),
    premiere_date_liv timestamp, quarantaine integer NOT NULL DEFAULT 0, t_lastmaj timestamp DEFAULT localtimestamp
);
CREATE TABLE libtaille (
    no_libtaille bigint PRIMARY KEY, no_grille_taille bigint, libelle varchar(20) NOT NULL, ordre integer NOT NULL DEFAULT 0,
    quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE article (
    no_article bigint PRIMARY KEY, no_critmod bigint, no_libtaille bigint, no_magasin bigint, stock integer NOT NULL DEFAULT 0, qrev integer NOT NULL DEFAULT 0,
    pva numeric(12,2) NOT NULL DEFAULT 0, pa numeric(12,5) NOT NULL DEFAULT 0, quarantaine integer NOT NULL DEFAULT 0,
    t_dateinsert timestamp DEFAULT (now() at time zone 'utc'), t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE entvte (no_entvte bigint PRIMARY KEY, date_vte date NOT NULL, no_magasin bigint, caisse smallint);
CREATE TABLE ligvte (
    no_ligvte bigint PRIMARY KEY, no_entvte bigint NOT NULL, no_vendeur bigint, no_membre bigint, no_carteclient bigint,
    libelle varchar(120), tag varchar(120), internet boolean NOT NULL DEFAULT false, nom_logiciel varchar(60)
);
CREATE TABLE detvte (
    no_detvte bigint PRIMARY KEY, no_ligvte bigint NOT NULL, no_sous_famille bigint, no_critmod bigint, no_libtaille bigint, code varchar(40),
    qte integer NOT NULL, pv numeric(12,2), taxe1 numeric(8,4), pvt numeric(12,2)
);

-- Colonnes du PA temporel (partie 007) : PAMP des articles et des ventes
ALTER TABLE article ADD COLUMN pamp numeric NOT NULL DEFAULT 0, ADD COLUMN pa_hc numeric NOT NULL DEFAULT 0;
ALTER TABLE ligvte ADD COLUMN keytlr bigint NOT NULL DEFAULT 0;
ALTER TABLE detvte ADD COLUMN no_article bigint, ADD COLUMN qt_vte integer NOT NULL DEFAULT 0, ADD COLUMN pamp numeric NOT NULL DEFAULT 0,
    ADD COLUMN maj integer NOT NULL DEFAULT 0, ADD COLUMN date_vte date, ADD COLUMN t_lastmodif timestamp NOT NULL DEFAULT now();

-- Exercices clôturés (date de fin d'exercice de référence du PA temporel)
CREATE TABLE exercice (
    no_exercice bigint PRIMARY KEY,
    date_fin date NOT NULL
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
