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
-- Paramètres des utilisateurs (ceux que déclarent les plug-ins), lus au démarrage
CREATE TABLE parametre_utilisateur (username varchar(60) NOT NULL, nom varchar(100) NOT NULL, valeur text, PRIMARY KEY (username, nom));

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

-- Numéros des nouvelles lignes
CREATE SEQUENCE no_seq START 1000000;

-- Sites Internet (008) : configuration et points de synchronisation
CREATE TABLE si_site (
    no_si_site bigint PRIMARY KEY,
    site_type integer NOT NULL DEFAULT 2,
    params text,
    no_vendeur bigint,
    no_magasin bigint,
    caisse integer NOT NULL DEFAULT 99,
    no_typecarte bigint,
    stock_method integer NOT NULL DEFAULT 0,
    checkpoint text,
    quarantaine integer NOT NULL DEFAULT 0
);
CREATE TABLE si_magasin (no_si_magasin bigint PRIMARY KEY, no_si_site bigint, no_magasin bigint, published integer NOT NULL DEFAULT 0);

-- Magasins, pays, monnaies, vendeurs
CREATE TABLE pays (no_pays bigint PRIMARY KEY, pays varchar(60), iso_3166a2 char(2));
CREATE TABLE monnaies (no_monnaies bigint PRIMARY KEY, nom varchar(40), symbole varchar(5), code_int varchar(3));
CREATE TABLE vendeur (no_vendeur bigint PRIMARY KEY, code_vendeur integer NOT NULL, nom varchar(60));
INSERT INTO pays VALUES (16384, 'France', 'FR');
INSERT INTO monnaies VALUES (16384, 'Euro', '€', 'EUR');

-- Taxes, familles fiscales (RFS), types de règlements
CREATE TABLE taxe (no_taxe bigint PRIMARY KEY, no_pays bigint, no_groupe_taxe bigint, ordre integer NOT NULL DEFAULT 1, quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE tauxtaxe (no_tauxtaxe bigint PRIMARY KEY, no_taxe bigint, taux numeric(8,4) NOT NULL, date_debut timestamp, date_fin timestamp, quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE sous_famille (no_sous_famille bigint PRIMARY KEY, code_rfs varchar(20), libelle varchar(60), no_groupe_taxe bigint);
CREATE TABLE reglement (no_reglement bigint PRIMARY KEY, type_reg varchar(4) NOT NULL, libelle varchar(60));
INSERT INTO reglement VALUES (16384, 'RG', 'Règlement'), (32768, 'CH', 'Chèque'), (49152, 'CB', 'Carte bancaire'),
    (65536, 'DE', 'Détaxe'), (81920, 'RE', 'Remise'), (98304, 'RB', 'Bon d''achat');

-- Clients : familles, membres, adresses, cartes, listes de diffusion, bons d'achat
CREATE TABLE familleclient (
    no_familleclient bigint PRIMARY KEY, no_magasin bigint, no_typecarte bigint, date_create timestamp DEFAULT now(),
    quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE membre (
    no_membre bigint PRIMARY KEY, no_familleclient bigint, chef boolean NOT NULL DEFAULT false, ident varchar(20) NOT NULL DEFAULT '', nom varchar(60) NOT NULL DEFAULT '', prenom varchar(60),
    mail varchar(120), tel1 varchar(20), tel2 varchar(20), sexe integer, memo text, jj1 integer, mm1 integer, aa1 integer,
    quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE adresses (no_adresses bigint PRIMARY KEY, no_membre bigint, no_pays bigint);
CREATE TABLE carteclient (no_carteclient bigint PRIMARY KEY, no_membre bigint, no_typecarte bigint, date_emit timestamp, quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE clidiffusionlien (no_clidiffusionlien bigint PRIMARY KEY, no_clidiffusion bigint NOT NULL, no_membre bigint NOT NULL);
CREATE TABLE bon (
    no_bon bigint PRIMARY KEY, no_code bigint, no_membre bigint, no_monnaies bigint, type_bon integer NOT NULL DEFAULT 0, libelle varchar(60),
    date_emis timestamp, date_validite timestamp, montant numeric(12,2) NOT NULL DEFAULT 0, pourcentage numeric(6,4),
    n_retour integer NOT NULL DEFAULT 0, date_retour timestamp, quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);

-- Règlements des ventes
CREATE TABLE regvte (
    no_regvte bigint PRIMARY KEY, no_ligvte bigint NOT NULL, no_reglement bigint NOT NULL, rg numeric(12,2) NOT NULL,
    transac_id varchar(60), devise numeric(12,2), no_bon bigint
);

-- Grilles de tailles, codes des articles, soldes et promotions
CREATE TABLE grille_taille (no_grille_taille bigint PRIMARY KEY, libelle varchar(60));
CREATE TABLE code (no_code bigint PRIMARY KEY, type smallint NOT NULL, code varchar(40) NOT NULL);
CREATE TABLE critcode (no_critcode bigint PRIMARY KEY, no_code bigint, no_critmod bigint, no_libtaille bigint);
CREATE TABLE soldeentete (
    no_soldeentete bigint PRIMARY KEY, libelle varchar(60), promotion boolean NOT NULL DEFAULT false, ndemarque integer NOT NULL DEFAULT 1,
    internet boolean NOT NULL DEFAULT true, code varchar(20) NOT NULL DEFAULT '', quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE soldemagasin (
    no_soldemagasin bigint PRIMARY KEY, no_soldeentete bigint, no_magasin bigint, date1 timestamp, date2 timestamp, date3 timestamp, date4 timestamp,
    date5 timestamp, date6 timestamp, date_fin timestamp, quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE soldeprix (
    no_soldeprix bigint PRIMARY KEY, no_soldemagasin bigint, no_article bigint, p1 numeric(6,4), p2 numeric(6,4), p3 numeric(6,4), p4 numeric(6,4),
    p5 numeric(6,4), p6 numeric(6,4), pvs1 numeric(12,2), pvs2 numeric(12,2), pvs3 numeric(12,2), pvs4 numeric(12,2), pvs5 numeric(12,2), pvs6 numeric(12,2),
    quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);

-- Classements des articles (16384 : « toutes séries », la ligne par défaut)
CREATE TABLE marque (no_marque bigint PRIMARY KEY, nom varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE saison (no_saison bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE classification (
    no_classification bigint PRIMARY KEY, no_classificationlien bigint, libelle varchar(60), t_niveau integer NOT NULL DEFAULT 0,
    quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE groupetheme (no_groupetheme bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE theme (no_theme bigint PRIMARY KEY, no_groupetheme bigint, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE thememodele (no_thememodele bigint PRIMARY KEY, no_modele bigint, no_theme bigint);
INSERT INTO marque (no_marque, nom) VALUES (16384, '');
INSERT INTO collection (no_collection, libelle) VALUES (16384, '');
INSERT INTO saison (no_saison, libelle) VALUES (16384, '');
INSERT INTO classification (no_classification, libelle) VALUES (16384, '');
CREATE TABLE categorie1 (no_categorie1 bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE categorie2 (no_categorie2 bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE categorie3 (no_categorie3 bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE categorie4 (no_categorie4 bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
INSERT INTO niveau1 (no_niveau1, libelle) VALUES (16384, ''); INSERT INTO niveau2 (no_niveau2, libelle) VALUES (16384, '');
INSERT INTO niveau3 (no_niveau3, libelle) VALUES (16384, ''); INSERT INTO niveau4 (no_niveau4, libelle) VALUES (16384, '');
INSERT INTO categorie1 (no_categorie1, libelle) VALUES (16384, ''); INSERT INTO categorie2 (no_categorie2, libelle) VALUES (16384, '');
INSERT INTO categorie3 (no_categorie3, libelle) VALUES (16384, ''); INSERT INTO categorie4 (no_categorie4, libelle) VALUES (16384, '');

-- Données propres à chaque site Internet
CREATE TABLE si_critmod (
    no_si_critmod bigint PRIMARY KEY, no_critmod bigint, no_si_site bigint, published integer NOT NULL DEFAULT 0, flags integer NOT NULL DEFAULT 0,
    new_until timestamp, date_first_publish timestamp, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE si_niveau1 (no_si_niveau1 bigint PRIMARY KEY, no_niveau1 bigint, no_si_site bigint, libelle varchar(60), generic_name varchar(60), code_couleur varchar(7), t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE si_niveau2 (no_si_niveau2 bigint PRIMARY KEY, no_niveau2 bigint, no_si_site bigint, libelle varchar(60), generic_name varchar(60), code_couleur varchar(7), t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE si_niveau3 (no_si_niveau3 bigint PRIMARY KEY, no_niveau3 bigint, no_si_site bigint, libelle varchar(60), generic_name varchar(60), code_couleur varchar(7), t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE si_niveau4 (no_si_niveau4 bigint PRIMARY KEY, no_niveau4 bigint, no_si_site bigint, libelle varchar(60), generic_name varchar(60), code_couleur varchar(7), t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE si_categorie1 (
    no_si_categorie1 bigint PRIMARY KEY, no_categorie1 bigint, no_si_site bigint, libelle varchar(60) DEFAULT '', smart_url varchar(120) DEFAULT '',
    description text DEFAULT '', summary text DEFAULT '', no_sequencephoto bigint, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE si_categorie2 (
    no_si_categorie2 bigint PRIMARY KEY, no_categorie2 bigint, no_si_site bigint, libelle varchar(60) DEFAULT '', smart_url varchar(120) DEFAULT '',
    description text DEFAULT '', summary text DEFAULT '', no_sequencephoto bigint, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE si_categorie3 (
    no_si_categorie3 bigint PRIMARY KEY, no_categorie3 bigint, no_si_site bigint, libelle varchar(60) DEFAULT '', smart_url varchar(120) DEFAULT '',
    description text DEFAULT '', summary text DEFAULT '', no_sequencephoto bigint, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE si_categorie4 (
    no_si_categorie4 bigint PRIMARY KEY, no_categorie4 bigint, no_si_site bigint, libelle varchar(60) DEFAULT '', smart_url varchar(120) DEFAULT '',
    description text DEFAULT '', summary text DEFAULT '', no_sequencephoto bigint, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);
CREATE TABLE si_modele (no_si_modele bigint PRIMARY KEY, no_modele bigint, no_si_site bigint, libelle varchar(120), summary text, description text, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE si_marque (no_si_marque bigint PRIMARY KEY, no_marque bigint, no_si_site bigint, libelle varchar(60), description text, no_sequencephoto bigint, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE si_classification (no_si_classification bigint PRIMARY KEY, no_classification bigint, no_si_site bigint, libelle varchar(60), description text, no_sequencephoto bigint, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE si_theme (no_si_theme bigint PRIMARY KEY, no_theme bigint, no_si_site bigint, libelle varchar(60));

-- Photos : séquences et contenu
CREATE TABLE sequencephoto (no_sequencephoto bigint PRIMARY KEY, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE photo (no_photo bigint PRIMARY KEY, md5 char(32), size integer, data bytea, t_lastmodif timestamp DEFAULT (now() at time zone 'utc'));
CREATE TABLE listesequencephoto (
    no_listesequencephoto bigint PRIMARY KEY, no_sequencephoto bigint, no_photo bigint, index integer NOT NULL DEFAULT 0, t_lastmodif timestamp DEFAULT (now() at time zone 'utc')
);

-- Point de vente (partie 002) : traces NF525 du ticket (imprimé à la demande, envoyé par e-mail), libellé des détails,
-- factures et bons des ventes, cartes prépayées, commandes des clients, tickets de service et leur suivi
ALTER TABLE ligvte ADD COLUMN impression_demande boolean NOT NULL DEFAULT false, ADD COLUMN impression_email boolean NOT NULL DEFAULT false;
ALTER TABLE detvte ADD COLUMN libelle varchar(120);
ALTER TABLE facture ADD COLUMN no_ligvte bigint, ADD COLUMN date_facture timestamp DEFAULT now();
ALTER TABLE bon ADD COLUMN no_ligvte bigint;
CREATE TABLE cpcarte (no_cpcarte bigint PRIMARY KEY, no_ligvte bigint, code varchar(40) NOT NULL, montant numeric(12,2) NOT NULL DEFAULT 0);
CREATE TABLE si_entcdecli (
    no_si_entcdecli bigint PRIMARY KEY, type_cde integer NOT NULL DEFAULT 0, no_membre bigint, libelle varchar(120),
    montant_total numeric(12,2) NOT NULL DEFAULT 0, acompte numeric(12,2) NOT NULL DEFAULT 0, date_cde timestamp DEFAULT now()
);
CREATE TABLE ticketservice (
    no_ticketservice bigint PRIMARY KEY, no_ligvte bigint, libelle varchar(120), date_prevision date, nombre_copy integer NOT NULL DEFAULT 1,
    duplicata boolean NOT NULL DEFAULT false
);
CREATE TABLE tssuivi (no_tssuivi bigint PRIMARY KEY, no_ticketservice bigint, note_client text, date_suivi timestamp DEFAULT now());
INSERT INTO reglement VALUES (114688, 'ES', 'Espèces'), (131072, 'EPA', 'Acompte'), (147456, 'ERA', 'Réservation');
INSERT INTO magasin (no_magasin, code_magasin, nom) VALUES (16384, 1, 'Magasin');

-- Sites Internet (004) : la fiche du site, les groupes de taxes, les types de cartes ; vendeurs et RFS choisis hors quarantaine
ALTER TABLE si_site ADD COLUMN libelle varchar(60), ADD COLUMN main_domain_name varchar(200), ADD COLUMN auth_id varchar(200),
    ADD COLUMN prix_ttc integer NOT NULL DEFAULT 0, ADD COLUMN url_serveur_mail varchar(200), ADD COLUMN type_reprise varchar(20), ADD COLUMN type_paiement varchar(20),
    ADD COLUMN rue1 varchar(60), ADD COLUMN rue2 varchar(60), ADD COLUMN cp varchar(10), ADD COLUMN ville varchar(60), ADD COLUMN taille_ligne integer NOT NULL DEFAULT 0,
    ADD COLUMN nb_jours_dispo integer NOT NULL DEFAULT 0, ADD COLUMN rub_contact varchar(200), ADD COLUMN url_redir varchar(200),
    ADD COLUMN periode_reprise integer NOT NULL DEFAULT 0, ADD COLUMN auto_delivery_choice varchar(60);
CREATE TABLE groupe_taxe (no_groupe_taxe bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0);
CREATE TABLE type_carte (no_type_carte bigint PRIMARY KEY, libelle varchar(60), quarantaine integer NOT NULL DEFAULT 0);
ALTER TABLE vendeur ADD COLUMN quarantaine integer NOT NULL DEFAULT 0;
ALTER TABLE sous_famille ADD COLUMN quarantaine integer NOT NULL DEFAULT 0;
ALTER TABLE si_critmod ADD COLUMN libelle varchar(120), ADD COLUMN description text, ADD COLUMN summary text;

-- Inventaires (001) : entête, magasins (et mouvement de leurs ajustements), lignes par article, modèles, fichiers de codes barres ;
-- invarticle garde les lignes des inventaires de l'ancien format, à convertir
ALTER TABLE profil ADD COLUMN lecture boolean NOT NULL DEFAULT false;
ALTER TABLE modele ADD COLUMN no_grille_taille bigint;
ALTER TABLE magasin ADD COLUMN t_nomsociete varchar(60);
CREATE AGGREGATE array_accum(anycompatible) (sfunc = array_append, stype = anycompatiblearray, initcond = '{}');
CREATE TABLE invent (
    no_invent bigint PRIMARY KEY, libelle varchar(127), date date, state integer NOT NULL DEFAULT 0, percentprepa integer NOT NULL DEFAULT 0,
    date_derniere_prepa varchar(20), newformat boolean NOT NULL DEFAULT true, priv integer NOT NULL DEFAULT 0, no_monnaies bigint, xmlfilter text,
    t_tqsr integer NOT NULL DEFAULT 0, t_tqsi integer NOT NULL DEFAULT 0, t_tpqsr numeric NOT NULL DEFAULT 0, t_tpqsi numeric NOT NULL DEFAULT 0,
    quarantaine integer NOT NULL DEFAULT 0
);
CREATE TABLE invmagasin (no_invmagasin bigint PRIMARY KEY, no_invent bigint NOT NULL, no_magasin bigint NOT NULL, no_entmvt bigint);
CREATE TABLE invnewarticle (
    no_invmagasin bigint NOT NULL, no_article bigint NOT NULL, qsr integer NOT NULL DEFAULT 0, qsi integer NOT NULL DEFAULT 0, qsa integer NOT NULL DEFAULT 0,
    qtransit integer NOT NULL DEFAULT 0, pamp numeric NOT NULL DEFAULT 0, decote numeric NOT NULL DEFAULT 0, PRIMARY KEY (no_invmagasin, no_article)
);
CREATE TABLE invnewcritmod (no_invent bigint NOT NULL, no_critmod bigint NOT NULL, PRIMARY KEY (no_invent, no_critmod));
CREATE TABLE invarticle (no_invent bigint NOT NULL, no_article bigint NOT NULL, qsr integer NOT NULL DEFAULT 0, qsi integer NOT NULL DEFAULT 0, pamp numeric NOT NULL DEFAULT 0);
CREATE TABLE entinvbar (no_entinvbar bigint PRIMARY KEY, no_invent bigint NOT NULL, no_magasin bigint, libelle varchar(127), date timestamp, fichier varchar(255), etat integer NOT NULL DEFAULT 0);
CREATE TABLE invcode (no_invcode bigint PRIMARY KEY, no_entinvbar bigint NOT NULL, code_barres varchar(40) NOT NULL, qte integer NOT NULL, integre integer NOT NULL DEFAULT 0);
CREATE VIEW _view_critere AS SELECT cm.no_critmod, m.code_modele, NULL::varchar(20) AS code_rfs, c1.libelle AS categorie1, c2.libelle AS categorie2,
    c3.libelle AS categorie3, c4.libelle AS categorie4, ma.nom AS marque_nom, m.libelle AS mod_libelle, n1.libelle AS crit_libelle, co.libelle AS col_libelle,
    sa.libelle AS saison, (SELECT MAX(e.date_ent) FROM detmvt AS d JOIN ligmvt USING(no_ligmvt) JOIN entmvt AS e USING(no_entmvt) JOIN article AS a USING(no_article)
    WHERE a.no_critmod = cm.no_critmod AND e.flag_type BETWEEN 128 AND 255) AS derniere_date_liv, cm.no_sequencephoto
    FROM critmod AS cm JOIN modele AS m USING(no_modele) LEFT JOIN categorie1 AS c1 ON (c1.no_categorie1 = m.no_categorie1) LEFT JOIN categorie2 AS c2 ON (c2.no_categorie2 = m.no_categorie2)
    LEFT JOIN categorie3 AS c3 ON (c3.no_categorie3 = m.no_categorie3) LEFT JOIN categorie4 AS c4 ON (c4.no_categorie4 = m.no_categorie4) LEFT JOIN marque AS ma ON (ma.no_marque = m.no_marque)
    LEFT JOIN niveau1 AS n1 ON (n1.no_niveau1 = cm.no_niveau1) LEFT JOIN collection AS co ON (co.no_collection = cm.no_collection) LEFT JOIN saison AS sa ON (sa.no_saison = cm.no_saison);

-- Mise à jour de PostgreSQL (010, upgrade_db) : l'ordre de resynchronisation qu'elle poste à la fin
CREATE TABLE ordre_resynchronisation (date_demande timestamp, origine varchar(60));
