/*
 * Manages one of four numbered category tables, si_categorie1 to si_categorie4, for sites: it
 * reads and writes fields of records addressed by MagicNumber and keeps at most one record per
 * site number. After each load, _DicSiSite is rebuilt from the table so that AddSiCategorie can
 * return the existing record for a site instead of creating a second one. Before a save, records
 * that were created but have no changed fields are opened in Equilibrage mode and all others in
 * ReadOnly. After the save, every record goes back to ReadOnly. The nested PSiCategorie builds the
 * table collection from Ref_SiCategorie, which gives the four text fields an empty-string read
 * value.
 */
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionSQL;
using RepMetier;
using System;
using System.Collections.Generic;

namespace sydaZo.PluginMetier.PluginTable
{
    public class PMSiCategorie : PMInternet
    {
        /// <summary>
        /// Taken only by the after-load handler while it rebuilds _DicSiSite.
        /// </summary>
        private readonly object     _Mutex = new object();
        //
        private PSiCategorie        _PSiCategorie;
        /// <summary>
        /// Kept in the range 1 to 4 by the constructor, and used to build both the table name and
        /// the nested plugin and reference.
        /// </summary>
        private byte                _NumeroCategorie;
        //
        private string              _Table = "";
        //
        private Dictionary<long, MagicNumber> _DicSiSite = new Dictionary<long,MagicNumber>();

        /// <summary>
        /// The base name and _Table share the same suffix, so categorie2 works on si_categorie2.
        /// Any value outside 1 to 4 throws before any field is set.
        /// </summary>
        public PMSiCategorie( byte NumeroCategorie ) : base( "categorie" + NumeroCategorie )
        {
            if( NumeroCategorie < 1 || NumeroCategorie > 4 )
                throw new logger.UEG_Exception( 16777378, LoadResources.LoadPack.Translate( "La categorie doit être comprise entre 1 et 4" ) );

            _NumeroCategorie = NumeroCategorie;
            _Table = "si_categorie" + _NumeroCategorie;

            _PSiCategorie    = new PSiCategorie(_NumeroCategorie);

            // Refills the site-to-record map from the loaded rows. When two rows carry the same
            // no_si_site, the first one read is kept.
            base.EvApresLoad += ( sender, e ) =>
            {
                lock( _Mutex )
                { 
                    _DicSiSite.Clear();
                    foreach( TClassTable dsc in _Parent.GetTables( _Table ) )
                    {
                        long NoSiSite = (long)dsc["no_si_site"];
                        if( !_DicSiSite.ContainsKey( NoSiSite ) )
                            _DicSiSite.Add( NoSiSite, dsc.MagicNumber );
                    }
                }
            };

            base.EvAvantSauvegarde += ( sender, e ) =>
            {    foreach( TClassTable dsc in _Parent.GetTables( _Table ) )
                {
                    // Only a record created but never given field changes is opened for
                    // Equilibrage. Any other record is made ReadOnly for the save.
                    if( dsc.IsCreation && !dsc.IsModificationChamps )
                        dsc.LectureON(RepCommon.TypeRW.Equilibrage);
                    else
                        dsc.LectureON(RepCommon.TypeRW.ReadOnly);
                }
            };
            base.EvApresSauvegarde += ( sender, e ) =>
            {    foreach( TClassTable dsc in _Parent.GetTables( _Table ) )
                    dsc.LectureON( RepCommon.TypeRW.ReadOnly );
            };
        }

        /// <summary>
        /// Hands the nested per-category plugin to the base class, which uses it to build this
        /// table.
        /// </summary>
        protected override TPluginTable PluginTable{ get { return( _PSiCategorie ); } }

        public string GetSiCategorieSummary( MagicNumber MagicSiCategorie )
        {   return (string)_Parent.GetTables(_Table)[MagicSiCategorie]["summary"];  }

        public string GetSiCategorieSmartURL(MagicNumber MagicSiCategorie)
        {   return (string)_Parent.GetTables(_Table)[MagicSiCategorie]["smart_url"];  }

        public string GetSiCategorieLibelle(MagicNumber MagicSiCategorie)
        {   return (string)_Parent.GetTables(_Table)[MagicSiCategorie]["libelle"];  }

        /// <summary>
        /// Carriage returns are removed before splitting on line feeds, so "a\r\nb" gives
        /// ["a","b"]. An empty description gives one empty element.
        /// </summary>
        public string[] GetSiCategorieDescription( MagicNumber MagicSiCategorie )
        {   return ((string)_Parent.GetTables(_Table)[MagicSiCategorie]["description"]).Replace("\r", "").Split('\n');  }

        /// <summary>
        /// A null field reads as 0, so 0 also means that no photo sequence is set.
        /// </summary>
        public long GetSiCategorieNoSequencePhoto( MagicNumber MagicSiCategorie )
        {   object o = _Parent.GetTables(_Table)[MagicSiCategorie]["no_sequencephoto"];  
            if (o != null)
                return (long)o;
            else
                return 0;
        }

        public long GetSiCategorieNoSiSite( MagicNumber MagicSiCategorie )
        {   object o = _Parent.GetTables(_Table)[MagicSiCategorie]["no_si_site"];  
            if (o != null)
                return (long)o;
            else
                return 0;
        }

        /// <summary>
        /// Site number 0 yields null, which every setter treats as "do nothing". For a known site,
        /// the record recorded at load or at an earlier call is returned. Otherwise a new record is
        /// created and added to the map before its no_si_site is written.
        /// </summary>
        public MagicNumber AddSiCategorie( long No_Si_Site  )
        {
            if (No_Si_Site == 0)
                return (null);
            TClassTables Tables = _Parent.GetTables( _Table );

            if (_DicSiSite.ContainsKey(No_Si_Site))
                return (_DicSiSite[No_Si_Site]);

            TClassTable dsc     = Tables.AddNewClassTable();
            _DicSiSite.Add( No_Si_Site, dsc.MagicNumber);
            dsc["no_si_site"] = No_Si_Site;
            return (dsc.MagicNumber);
        }

        public void SetSiCategorieSummary( MagicNumber MagicSiCategorie, string Summary )
        {
            if (MagicSiCategorie == null)
                return;
            _Parent.GetTables(_Table)[MagicSiCategorie]["summary"] = Summary.Trim();
        }

        public void SetSiCategorieLibelle(MagicNumber MagicSiCategorie, string Libelle)
        {
            if (MagicSiCategorie == null)
                return;
            Libelle     = Libelle.Trim();
            string smartUrl = (string)_Parent.GetTables(_Table)[MagicSiCategorie]["smart_url"];
            // The smart URL is regenerated only when it is empty or still equals the SmartURLize
            // form of the old libelle, so a custom URL survives. This test must run before the
            // libelle is overwritten. Example: libelle "Robes" with its derived URL, renamed to
            // "Jupes", gets SmartURLize("Jupes").
            if (smartUrl == null || smartUrl == "" || SmartURLize((string)_Parent.GetTables(_Table)[MagicSiCategorie]["libelle"]) == smartUrl)
                _Parent.GetTables(_Table)[MagicSiCategorie]["smart_url"] = SmartURLize(Libelle);
            _Parent.GetTables(_Table)[MagicSiCategorie]["libelle"] = Libelle;
        }

        public void SetSiCategorieDescription(MagicNumber MagicSiCategorie, string Description)
         {
            if (MagicSiCategorie == null)
                return;
            _Parent.GetTables(_Table)[MagicSiCategorie]["description"] = Description;
        }

        public void SetSiCategorieSmartURL( MagicNumber MagicSiCategorie, string SmartURL )
        {
            if (MagicSiCategorie == null)
                return;
            SmartURL    = SmartURL.Trim();
            // A blank value after trimming falls back to the URL derived from the current libelle.
            // Any other value is still passed through SmartURLize before storing.
            if (SmartURL == "")
                _Parent.GetTables(_Table)[MagicSiCategorie]["smart_url"] = SmartURLize((string)_Parent.GetTables(_Table)[MagicSiCategorie]["libelle"]);
            else
                _Parent.GetTables(_Table)[MagicSiCategorie]["smart_url"] = SmartURLize(SmartURL);
        }
        public void SetSiCategorieNoSequencePhoto(MagicNumber MagicSiCategorie, object No_SequencePhoto)
        {
            if (MagicSiCategorie == null)
                return;
            // Only null or a boxed long is accepted, so a boxed int throws. A value of 0 is stored
            // as null, matching the getter, which reads null as 0.
            if (No_SequencePhoto == null || No_SequencePhoto is long )
            {
                if (No_SequencePhoto != null && (long)No_SequencePhoto == 0)
                    No_SequencePhoto = null;
                _Parent.GetTables(_Table)[MagicSiCategorie]["no_sequencephoto"] = No_SequencePhoto;
            }
            else
                throw new logger.UEG_Exception( 16777378, LoadResources.LoadPack.Translate( "La valeur de No_SequencePhoto ne peut être qu'un long ou null" ) );
        }

        private class PSiCategorie : TPluginTable
        {
            private byte _NumeroCategorie;

            public PSiCategorie(byte NumeroCategorie)
            {
                _NumeroCategorie = NumeroCategorie;
            }
            ///////////////////////////////////////////////////////////////////////
            public override void EvConstruction( object sender, TRefTable.EventArgsConstruction e )
            {   new TClassTables( e.Parent, new Ref_SiCategorie(_NumeroCategorie) );
            }
            ///////////////////////////////////////////////////////////////////////
        }

        private class Ref_SiCategorie : TRefTable
        {
            public Ref_SiCategorie(byte NumeroCategorie) : base("si_categorie" + NumeroCategorie)
            {
                base.EvConstruction += ( sender, e ) =>
                {
                    // An empty string is the read value for the four text fields.
                    e.Parent.SetLecture( "smart_url"            , "" );
                    e.Parent.SetLecture( "libelle"              , "" );
                    e.Parent.SetLecture( "description"          , "" );
                    e.Parent.SetLecture( "summary"              , "" );
                };
            }
        }
    }
}
