/*
 * Synchronises a retail back office with a PrestaShop shop through an HTTP gateway module. The
 * constructor probes the module's api_version endpoint, following redirects by hand, then fetches
 * the site information. Sync pulls customer and order changes as XML and imports them into the
 * business layer. It then builds a single XML document of warehouses, products, stock, promotions,
 * categories, customers and vouchers, which is uploaded gzipped when the server supports it and
 * split into parts when large. Incremental export relies on SyncInfo checkpoints stored as JSON in
 * the si_site row: each Syncer selects rows modified after a checkpoint's LM, and Commit advances
 * it. LoadTauxTVA must run before GetTauxTVA, and LoadSyncInfos before GetSyncInfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml;
using RepCommon;
using RepGestionBase;
using RepGestionBase.Replication;
using RepGestionSQL;
using RepMetier;
using System.Xml.Serialization;
using TemplateObjet;
using TemplateObjet.API;
using LoadResources;
using logger;
using NetworkLayer.Utilitaires;
using ralrifen_Clients;
using norteRo.QueVeuxTu;
using ralrifen_Systeme.Utilitaire;
using ralrifen_Ventes;

namespace sydaZo.PrestaShop.LinkApi
{
    public class LinkApi
    {
        /// <summary>
        /// Largest number of ids handled per batch by the stock, promotion, catalog and photo
        /// loops. Each batch becomes one SQL IN list or one photo-info request, which keeps the
        /// generated queries and requests bounded in size.
        /// </summary>
        const int QueueIterationCount = 1000;

        /// <summary>
        /// When set, Init probes PreprodURL instead of URL, GetSyncInfo prefixes every checkpoint
        /// key with "preprod_", and both ImportChanges and the change import in Sync are skipped,
        /// so preprod runs never create sales or customers.
        /// </summary>
        private bool _PreprodMode;
        /// <summary>
        /// Read directly by the nested import and rendering classes for store, till, card type,
        /// country, tax rules and sync options.
        /// </summary>
        internal readonly PrestaShopWebSiteConfiguration Configuration;
        /// <summary>
        /// After Init this is the module base ending in "controller=", so a webservice name plus
        /// its query arguments can be appended directly. CreateWebClient also registers the basic
        /// credentials for this URI, so it must hold its final value before the shared client is
        /// built.
        /// </summary>
        private string _ModuleURL = "";
        /// <summary>
        /// Version document returned by the api_version endpoint. It stays null until Init accepts
        /// one, and Execute reads support_zip from it, so Execute depends on a successful Init.
        /// </summary>
        private LinkApiVersion _PolarisLinkVersion = null;
        private LinkApiInformation _Informations = null;
        /// <summary>
        /// Total characters of response bodies read by SendToAPI, across every call and retry.
        /// </summary>
        private long _StatsReceive = 0;
        /// <summary>
        /// Total bytes of request bodies sent by SendToAPI. A body is counted again on each retry.
        /// </summary>
        private long _StatsSent = 0;
        /// <summary>
        /// Upload ceiling in bytes. It starts at 4,000,000 and Init lowers it to the server's
        /// max_upload when that is smaller. SendPartsToApi splits enqueue uploads at this size, and
        /// Execute uses it as the initial capacity of its temporary stream.
        /// </summary>
        private int _LinkApiMaxUploadSize = 4000000;
        /// <summary>
        /// Date header of the most recent SendToAPI response. ImportChanges falls back to it for
        /// the new checkpoint when the changes element carries no date attribute.
        /// </summary>
        private DateTime? _ServerTime;
        /// <summary>
        /// Tax group number mapped to its current rate. The rate is treated as a fraction, so 0.2
        /// gives a divisor of 1.2. The map is filled once per instance by LoadTauxTVA and stays
        /// null until then.
        /// </summary>
        private Dictionary<string, decimal> _TauxTaxes;
        /// <summary>
        /// Authenticated client shared by every SendToAPI call. It is created lazily by
        /// GetWebClient and never replaced.
        /// </summary>
        private HttpClient _WebClient;

        public LinkApiInformation Informations
        {
            get { return _Informations; }
        }

        public long StatsReceive
        {
            get { return _StatsReceive; }
        }

        public long StatsSent
        {
            get { return _StatsSent; }
        }

        /// <summary>
        /// Construction is not free: Init performs network requests synchronously. It throws when
        /// no URL is configured, when redirects exceed ten, when the module is missing or older
        /// than 3.12, or when api_info fails.
        /// </summary>
        public LinkApi(ContexteMetier ctx, PrestaShopWebSiteConfiguration configuration, bool preprodMode = false)
        {
            _PreprodMode = preprodMode;
            Configuration = configuration;
            Init(ctx);
        }

        /// <summary>
        /// Locates the gateway module and checks its version before any authenticated call is made.
        /// The URL is normalised and api_version is requested without credentials, following
        /// 301/302/307/308 redirects manually. The accepted version caps the upload size, and
        /// _ModuleURL is then reduced to the module base. Only after that does it fetch api_info
        /// through the authenticated client, whose credentials are bound to that base URL.
        /// </summary>
        private void Init(ContexteMetier ctx)
        {
            try
            {
                using (ctx.Logs.Do("Interrogation version PrestaShop LinkAPI"))
                {
                    // The token lets the progress tracker cancel the unauthenticated probe
                    // request.
                    var cancellationToken = ctx.ProgressTraitment.CreateCancelToken();
                    var actionName = "index.php?fc=module&module=polarislink&controller=";
                    var endPoint = actionName + "api_version";

                    // Either URL may be given with or without a trailing "/api". The steps below
                    // reduce both forms to a root that ends in exactly one slash.
                    var url = _PreprodMode ? Configuration._SpecificConfig.PreprodURL : Configuration._SpecificConfig.URL;
                    if (url == null || url == "")
                    {
                        throw new Exception("Aucune URL définie !");
                    }

                    // Worked example: a root ending in "/api/" loses its slash here. It then ends
                    // in "/api", so the next step drops the last three characters, leaving the
                    // trailing slash before "api". The final step therefore adds nothing. A bare
                    // root without a slash only gains one at the end.
                    if (url.EndsWith("/"))
                        url = url.Substring(0, url.Length - 1);

                    if (url.EndsWith("/api"))
                        url = url.Substring(0, url.Length - 3);

                    if (!url.EndsWith("/"))
                        url = url + @"/";

                    // At this point _ModuleURL points at the api_version endpoint. The Replace
                    // after the loop turns it back into the base URL, which works only if the
                    // endpoint text is still present after any redirect.
                    _ModuleURL = url + endPoint;

                    // Caps the probe at ten requests. The eleventh pass through the loop throws,
                    // so a redirect cycle cannot spin forever.
                    var loops = 10;

                    var found = false;
                    while (!found)
                    {
                        if (loops-- <= 0)
                        {
                            throw new Exception(@"Trop de redirections dans l'appel PrestaShop par le serveur");
                        }

                        // Each pass builds a fresh client with no credentials and no automatic
                        // redirects, so 3xx responses reach this loop and their Location can be
                        // followed by hand. The using below disposes the client after every pass.
                        var client = CreateWebClient(false, false);
                        var tsk = client.GetAsync(_ModuleURL, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                        tsk.Wait();
                        using (client)
                        using (var response = tsk.Result)
                        {
                            if (response != null)
                            {
                                // On a redirect, the last Location header value becomes the next
                                // URL to probe. The continue then skips the status handling below
                                // and starts another pass, consuming one of the ten allowed
                                // requests.
                                if (response.StatusCode == HttpStatusCode.MovedPermanently // 301
                                    || response.StatusCode == HttpStatusCode.Found // 302
                                    || response.StatusCode == HttpStatusCode.TemporaryRedirect // 307
                                    || response.StatusCode == (HttpStatusCode)308) // 308
                                {
                                    foreach (var l in response.Headers.GetValues("Location"))
                                    {
                                        _ModuleURL = l;
                                    }

                                    continue;
                                }
                                else
                                {
                                    // Any status that is not a redirect ends the loop, whether it
                                    // succeeded or failed.
                                    found = true;
                                }

                                // Only a 200 body is parsed. If the JSON cannot be read, a warning
                                // is logged and version stays null, which later turns into the
                                // "module not found" exception.
                                if (response.StatusCode == HttpStatusCode.OK)
                                {
                                    var tk = response.Content.ReadAsStringAsync();
                                    tk.Wait(cancellationToken);

                                    LinkApiVersion version = null;
                                    try
                                    {
                                        version = SerializableJSON<LinkApiVersion>.LoadFromJSON(tk.Result);
                                    }
                                    catch (Exception exc)
                                    {
                                        ctx.Logs.Warning(exc, "impossible d'obtenir des informations cohérentes de la passerelle, passage en mode legacy...");
                                        version = null;
                                    }

                                    // A version is kept only when the server reports the API as
                                    // enabled and supplies a version string. Otherwise
                                    // _PolarisLinkVersion stays null.
                                    if (version != null && version.api_enabled && version.api_version != null)
                                    {
                                        _PolarisLinkVersion = version;

                                        // The effective upload cap is the smaller of the two
                                        // sizes. For example, a server max_upload of 2,000,000
                                        // lowers the cap to 2,000,000, while 8,000,000 leaves it
                                        // at 4,000,000.
                                        if (_LinkApiMaxUploadSize > _PolarisLinkVersion.max_upload)
                                            _LinkApiMaxUploadSize = _PolarisLinkVersion.max_upload;
                                    }
                                }
                                else if (response.StatusCode != HttpStatusCode.NotFound) // 404
                                {
                                    // A 404 is tolerated here and ends in the "module not found"
                                    // exception below. Every other unexpected status stops Init
                                    // immediately.
                                    throw new LException("le serveur a renvoyé un code d'erreur {0} inattendu", response.StatusCode);
                                }
                            }
                        }
                    }

                    // Turns "...controller=api_version" into "...controller=". Every later call
                    // appends its own endpoint name to this base.
                    _ModuleURL = _ModuleURL.Replace(endPoint, actionName);

                    // Vérification de la version
                    if (_PolarisLinkVersion != null)
                    {
                        // The log line adds " (SSL)" when the final module URL uses https.
                        ctx.Logs.Info("PolarisLinkAPI version {0}{1}", _PolarisLinkVersion.version, new Uri(_ModuleURL).Scheme.ToLower() == "https" ? " (SSL)" : "");

                        // The comparison uses Version rather than text, so each component is
                        // compared as a number. For example, "3.9" is rejected because 9 < 12 in
                        // the minor part, whereas a plain string comparison would rank "3.9" above
                        // "3.12".
                        if (new Version(_PolarisLinkVersion.version) < new Version("3.12"))
                            throw new Exception(@"Cette version de Polaris ne communique qu'avec les passerelles de version 3.12 et supérieure : vous devez mettre à jour votre module PolarisLink pour continuer.");
                    }
                    else
                        throw new LException("Le module PolarisLink n'a pas été trouvé sur votre distribution de Prestashop");
                }

                // This is the first authenticated call. GetWebClient creates the shared client
                // now, binding the basic credentials to the final base URL computed above.
                _Informations = SerializableJSON<LinkApiInformation>.LoadFromJSON(SendToAPI(ctx, "api_info"));
            }
            catch
            {
                // Every failure in Init goes through CancelCheck and is then rethrown unchanged,
                // so the caller sees the original exception unless CancelCheck throws first.
                ctx.ProgressTraitment.CancelCheck();
                throw;
            }
        }

        /// <summary>
        /// Builds a client whose handler holds a CredentialCache entry for _ModuleURL with the
        /// Basic scheme, user "linkapi" and the configured API key. PreAuthenticate lets later
        /// requests carry the header without waiting for a challenge. Every client sends a
        /// User-Agent of product name and version. Init calls this with both flags false to see
        /// redirects and stay anonymous.
        /// </summary>
        private HttpClient CreateWebClient(bool useCredential = true, bool autoRedirect = true)
        {
            var handler = new HttpClientHandler();

            if (useCredential)
            {
                var credentialCache = new CredentialCache();
                credentialCache.Add(
                    new Uri(_ModuleURL),
                    "Basic",
                    new NetworkCredential("linkapi", Configuration._SpecificConfig.APIKey)
                );

                handler.Credentials = credentialCache;
                handler.PreAuthenticate = true;
            }

            handler.AllowAutoRedirect = autoRedirect;

            return new HttpClient(handler)
            {
                DefaultRequestHeaders = { 
                { "User-Agent", LoadPack.ProductName + " " + LoadPack.ProductVersionToString() }
			    }
            };
        }

        /// <summary>
        /// Lazily creates and caches the authenticated client. The first caller fixes the
        /// credential URI, so this must not run before Init has reduced _ModuleURL to its base.
        /// </summary>
        private HttpClient GetWebClient()
        {
            var result = _WebClient;

            if (result == null)
            {
                result = CreateWebClient();
                _WebClient = result;
            }

            return result;
        }

        /// <summary>
        /// In debug mode only, logs an HttpWebResponse's status code and the HTML body text found
        /// between the body tags. Reading stops at 1,000,000 characters, script blocks are masked,
        /// and the logged text is truncated to 10000 characters.
        /// </summary>
        private void DebugResponse(ULog log, WebResponse response)
        {
            if (log.DebugMode)
            {
                var r = response as HttpWebResponse;
                if (r != null)
                {
                    var sb = new StringBuilder();

                    using (var stream = new StreamReader(r.GetResponseStream()))
                    {
                        // Reading stops at the end of the stream, at a closing body tag, or once
                        // the buffer holds 1,000,000 characters.
                        while (!stream.EndOfStream && sb.Length < 1000000)
                        {
                            var ln = stream.ReadLine();
                            // A line with an opening body tag discards everything collected so
                            // far, which is the head section. It keeps only the text after that
                            // tag's closing '>'. When '>' is not on the same line, IndexOf returns
                            // -1, so nothing from that line is kept.
                            if (ln.Contains("<body"))
                            {
                                sb.Clear();
                                var start_at = ln.IndexOf("<body");
                                start_at = ln.IndexOf(">", start_at);
                                if (start_at > 0)
                                {
                                    sb.Append(ln.Substring(start_at + 1));
                                }
                            }
                            else if (ln.Contains("</body>"))
                            {
                                // Keeps the text before the closing tag on its line, then stops
                                // reading.
                                sb.Append(ln.Substring(0, ln.IndexOf("</body>")));

                                break;
                            }
                            else
                            {
                                sb.AppendLine(ln);
                            }
                        }
                    }

                    // The pattern has no Singleline option and is greedy, so on each line it
                    // replaces everything from the first "<script" to the last "</script>" with
                    // the marker. Scripts spanning several lines are not matched.
                    var content = new Regex("<script(.*)</script>").Replace(sb.ToString(), "**beeep**");

                    log.Debug("Code réponse HTTP : {0}", (int)r.StatusCode);
                    log.Debug("Corps réponse HTTP : {0}", FormatString.Trunc(content, 10000));
                }
            }
        }

        /// <summary>
        /// Fonction qui envoie un stream dans plusieurs parties si la taille du stream est supérieure à la taille maximum, en cascade on envoit finalement
        /// l'ordre d'importation décomposée par webservice, sauf pour le fichier de synchro des articles/promos/mouvements qui lui est décomposé dans cet appel
        /// </summary>
        /// <param name="ctx">Contexte</param>
        /// <param name="webServiceName">Url du webservice à contacter</param>
        /// <param name="processStream">Le stream à envoyer</param>
        /// <param name="nbTries">Nb essais</param>
        /// <param name="contentType">Types de données</param>
        private string SendPartsToApi(ContexteMetier ctx, string webServiceName, Stream processStream = null, string contentType = null, int nbTries = 5)
        {
            if (webServiceName != "api_enqueueJob" || processStream.Length < _LinkApiMaxUploadSize)
            {
                return SendToAPI(ctx, webServiceName, processStream, contentType, nbTries);
            }
            else
            {
                using (ctx.Logs.Do("Envoi vers le serveur ({0:F0}ko)", processStream != null ? processStream.Length / 1024L : 0L))
                {
                    // The part count is used only for progress messages. Worked example: 9,000,000
                    // bytes with a 4,000,000 cap gives ceil(2.25) = 3 parts, of 4,000,000,
                    // 4,000,000 and 1,000,000 bytes.
                    var parts = Convert.ToInt32(Math.Ceiling((decimal)processStream.Length / _LinkApiMaxUploadSize));
                    var buffer = new byte[_LinkApiMaxUploadSize];
                    var startAt = 0;
                    // The first part is sent with an empty id. The server's reply to it supplies
                    // the job id that every later part and the closing call must carry.
                    var id = "";
                    var current = 0;

                    processStream.Seek(0, SeekOrigin.Begin);

                    while (processStream.Position < processStream.Length)
                    {
                        ctx.Logs.DoStep("Partie {0}/{1}", ++current, parts);

                        // Each read fills at most one cap-sized buffer, so no part exceeds the
                        // server limit.
                        var readBytes = processStream.Read(buffer, 0, buffer.Length);

                        if (readBytes == 0)
                            break;

                        using (var tmpStream = new MemoryStream())
                        {
                            tmpStream.Write(buffer, 0, readBytes);
                            // Each part is sent as "&partial=1&id=...&startAt=offset". In the
                            // 9,000,000-byte example the offsets are 0, 4,000,000 and 8,000,000,
                            // and the id is empty only on the first part.
                            var result = SendToAPI(ctx, webServiceName + string.Format("&partial=1&id={0}&startAt={1}", id, startAt), tmpStream, contentType, nbTries);
                            if (startAt == 0)
                            {
                                // The id is parsed only from the reply to the part at offset 0,
                                // which is the one that opens the job.
                                id = SerializableJSON<LinkAPIEnqueueResult>.LoadFromJSON(result).id;
                            }

                            startAt += readBytes;
                        }
                    }

                    // The closing call carries no body, so SendToAPI issues a GET. It passes the
                    // job id and the total byte count, 9,000,000 in the example, without
                    // "partial". Its reply is returned to Execute, which checks that it parses as
                    // an enqueue result.
                    return SendToAPI(ctx, webServiceName + string.Format("&id={0}&startAt={1}", id, startAt), null, contentType, nbTries);
                }
            }
        }

        /// <summary>
        /// Fonction qui envoie stream de données à un webservice avec son chemin. 
        /// <param name="ctx">Context d'utilisation.</param>
        /// <param name="webServiceName">Nom du webservice à contacter/</param>
        /// <param name="processStream">Le stream à envoyer.</param>
        /// <param name="nbTries">Nb essais.</param>
        /// <param name="contentType">Types de données.</param>
        /// </summary>
        private string SendToAPI(ContexteMetier ctx, string webServiceName, Stream processStream = null, string contentType = null, int nbTries = 5)
        {
            var client = GetWebClient();

            // Tentative maximales de renvoi de données dans les sockets sur le serveur (cf cas tb 52703)
            var errorCounter = 0;

            // With nbTries = 5, attempts 1 to 4 log a warning and retry after a transport failure,
            // and a failure on attempt 5 throws. The final return is therefore reached only when
            // nbTries is negative, since the loop is then never entered.
            while (errorCounter <= nbTries)
            {
                errorCounter++;

                using (ctx.Logs.Do("Envoi vers le serveur ({0:F0}ko - essai n°{1}/{2})", processStream != null ? processStream.Length / 1024L : 0L, errorCounter, nbTries))
                {
                    // Checks for a pending cancellation before every attempt, so a cancelled run
                    // does not start another request.
                    ctx.ProgressTraitment.CancelCheck();

                    try
                    {
                        var cancelToken = ctx.ProgressTraitment.CreateCancelToken();
                        Task<HttpResponseMessage> tsk;
                        if (processStream != null)
                        {
                            // The body length is added on every attempt, so retries are counted
                            // again in StatsSent.
                            _StatsSent += processStream.Length;
                            // Rewinds before every attempt so a retry resends the body from the
                            // start. Callers such as Execute and the photo upload keep ownership
                            // of the stream and dispose it themselves.
                            processStream.Seek(0, SeekOrigin.Begin);
                            // A null contentType leaves the Content-Type header unset.
                            tsk = client.PutAsync(_ModuleURL + webServiceName, new StreamContent(new NonClosingStream(processStream)) { Headers = { ContentType = contentType != null ? new System.Net.Http.Headers.MediaTypeHeaderValue(contentType) : null } }, cancelToken);
                        }
                        else
                        {
                            // ResponseContentRead makes the task complete only after the whole
                            // body has been buffered.
                            tsk = client.GetAsync(_ModuleURL + webServiceName, HttpCompletionOption.ResponseContentRead, cancelToken);
                        }

                        tsk.Wait();

                        // Keeps the server's Date header. ImportChanges reads it as its fallback
                        // checkpoint.
                        if (tsk.Result.Headers.Date.HasValue)
                            _ServerTime = tsk.Result.Headers.Date.Value.DateTime;

                        var tRes = tsk.Result.Content.ReadAsStringAsync();

                        tRes.Wait();

                        // Counts characters of the decoded string, not bytes received.
                        _StatsReceive += tRes.Result.Length;

                        // detect error
                        if (tRes.Result.StartsWith("{\"error\":"))
                        {
                            // Bodies starting exactly with {"error": are parsed as an error
                            // document. A code equal to NoError falls through to the normal
                            // checks. Any other code raises an LException, which the general catch
                            // rethrows without retrying.
                            var error = SerializableJSON<LinkApiError>.LoadFromJSON(tRes.Result);
                            if (error.error != (int)LinkAPIError.NoError)
                            {
                                errorCounter = nbTries + 1;
                                throw new LException("Le serveur a renvoyé une erreur : {0} - {1}", error.error, error.msg);
                            }
                        }

                        // Accepted responses must start with "[", "{" or "<?xml ". Anything else,
                        // such as an HTML page or an empty body, raises an error that shows the
                        // URL and up to 2000 characters of the body.
                        if (!tRes.Result.StartsWith("[") 
                            && !tRes.Result.StartsWith("{") 
                            && !tRes.Result.StartsWith("<?xml "))
                        {
                            errorCounter = nbTries + 1;
                            throw new LException("Le serveur a renvoyé une erreur inconnue pour l'URL {0} : {1}", _ModuleURL + webServiceName, FormatString.Trunc(tRes.Result, 2000));
                        }

                        // The status is checked only after the body checks. A failing response
                        // that carries an error document therefore reports the server's message
                        // rather than the bare HTTP status.
                        tsk.Result.EnsureSuccessStatusCode();

                        return tRes.Result;
                    }
                    catch (Exception exc) when (exc is IOException || exc.InnerException is HttpRequestException)
                    {
                        // Transient failures land here: an IOException, or the AggregateException
                        // from Wait wrapping an HttpRequestException. The HttpRequestException
                        // thrown directly by EnsureSuccessStatusCode does not match this filter
                        // and goes to the next catch.
                        ctx.ProgressTraitment.CancelCheck();

                        if (errorCounter < nbTries)
                        {
                            ctx.Logs.Warning(exc, "erreur lors de l'envoi des informations au serveur, réessai");
                            ctx.ProgressTraitment.CancelableSleep(1000);
                        }
                        else
                        {
                            throw new LException("trop d'erreur lors de l'envoi des informations au serveur", exc);
                        }
                    }
                    catch
                    {
                        // Every other exception is rethrown after a cancellation check, without
                        // retrying.
                        ctx.ProgressTraitment.CancelCheck();
                        throw;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Pulls customer and order changes made on the shop since the "changes" checkpoint and
        /// imports them one element at a time. Checkpoints must already be loaded, which Sync does
        /// just before calling this. The new checkpoint is saved only when at least one customer or
        /// order was processed.
        /// </summary>
        public void ImportChanges(ContexteMetier ctx)
        {
            if (_PreprodMode)
                return;

            var syncInfo = GetSyncInfo("changes");

            using (ctx.Logs.Do("Téléchargement des modifications des clients et commandes depuis le {0}", syncInfo.LM))
            {
                // The checkpoint text is passed as-is in the query string.
                var response = SendToAPI(ctx, string.Format("api_pullchanges&since={0}", syncInfo.LM));

                // Comments, processing instructions and whitespace are skipped so that Depth and
                // Name below only ever land on elements and text.
                var xmlSettings = new XmlReaderSettings();
                xmlSettings.IgnoreComments = true;
                xmlSettings.IgnoreProcessingInstructions = true;
                xmlSettings.IgnoreWhitespace = true;

                var importCount = 0;

                using (var reader = XmlReader.Create(new StringReader(response), xmlSettings))
                {
                    while (reader.Read() && reader.Name != "changes") ;

                    // The loop just above advances to the "changes" element. When it is missing,
                    // the reader ends at end of file, LM is left unchanged, and the import loop
                    // below stops on its first Read.
                    if (reader.Name == "changes")
                    {
                        if (reader.AttributeCount > 0)
                        {
                            // The new checkpoint comes from the root's date attribute when
                            // present, otherwise from the server time of the pull response. It is
                            // changed in memory before importing and persisted only if something
                            // was imported.
                            var date_att = reader.GetAttribute("date");
                            if (date_att != null)
                                syncInfo.LM = date_att;
                            else
                                syncInfo.LM = StringSQL.FormatSQLDateTime(_ServerTime.Value);
                        }
                        else
                            syncInfo.LM = StringSQL.FormatSQLDateTime(_ServerTime.Value);
                    }

                    // Deserialize consumes a whole customer or order element and leaves the reader
                    // on the next node, which is why those cases continue without calling Read.
                    // Any other node at depth 1 is skipped with one Read. Nodes at other depths
                    // fall through to the Read at the bottom.
                    while (true)
                    {
                        if (reader.Depth == 1)
                        {
                            switch (reader.Name)
                            {
                                case "customer":
                                    var customer = new XmlSerializer(typeof(CustomerImport)).Deserialize(reader) as CustomerImport;
                                    customer.Import(this, ctx);
                                    importCount++;
                                    continue;
                                case "order":
                                    var order = new XmlSerializer(typeof(OrderImport)).Deserialize(reader) as OrderImport;
                                    order.Import(this, ctx);
                                    importCount++;
                                    continue;
                                default:
                                    // When Read fails here, the break leaves only the switch. The
                                    // Read at the bottom then fails as well and ends the loop.
                                    if (!reader.Read())
                                        break;
                                    continue;
                            }
                        }

                        if (!reader.Read())
                            break;
                    }
                }

                // The "changes" checkpoint is saved only when at least one element was processed,
                // even if that import only logged an error. Otherwise the new date stays in memory
                // and is lost when Execute reloads the checkpoints.
                if (importCount > 0)
                    SaveSyncInfos(ctx);
            }
        }

        [XmlRoot("customer")]
        public class CustomerImport
        {
            public string firstname;
            public string lastname;
            public string title = "";
            public DateTime? birthday;
            public int? gender;
            public int? optin = 0;
            public string notes;
            [XmlArrayItem("mail")]
            public string[] mails;

            /// <summary>
            /// Returns the same number for any iso argument.
            /// </summary>
            public long FindNoPaysFromISO(string iso)
            {
                return 16384; // pour l'instant la France
            }

            /// <summary>
            /// Creates or updates one back-office client from a shop customer. The first mail is
            /// the identity used for logging and for a new client. Existing clients are looked up
            /// through every mail in turn. Only non-empty incoming values overwrite stored ones,
            /// and the client is saved only when something changed. Errors are logged and not
            /// thrown, so one bad customer does not stop the rest of the import.
            /// </summary>
            public void Import(LinkApi lnkApi, ContexteMetier ctx)
            {
                var mail = "";
                if (mails != null && mails.Length > 0)
                {
                    mail = mails[0];
                }

                // Customers without any mail are ignored entirely.
                if (mail != "")
                {
                    using (ctx.Logs.Do("Importation du client {0}", mail))
                    {
                        try
                        {
                            // Each mail is tried in order and the first one that resolves to an
                            // existing member wins. When none does, c holds the result for the
                            // last mail, and IsCreation then decides whether a new client is
                            // built.
                            var c = default(MetierClient);
                            if (mails != null)
                            {
                                foreach (var m in mails)
                                {
                                    c = MetierClient.LoadMail(ctx, m);
                                    if (c.GetMembreNoMembre() != null)
                                        break;
                                }
                            }

                            if (c.IsCreation())
                            {
                                // A new client gets placeholder names, the incoming mail,
                                // head-of-family status, and the store, card type and country from
                                // the configuration. The optional fields below can then override
                                // the placeholders.
                                c.SetMembreIdent("");
                                c.SetMembreNom("INCONNU");
                                c.SetMembrePrenom("INCONNU");
                                c.SetMembreMail(mail);
                                c.SetMembreChef(true);
                                c.SetFamilleClientNoMagasin(lnkApi.Configuration.NoMagasinRef);
                                c.SetNoTypeCarte(lnkApi.Configuration.NoTypeCarte);
                                c.SetAdressesNoPays(System.Convert.ToInt64(lnkApi.Configuration.NoPaysMagRef));
                            }

                            // tous les fix pour que les modif d'infos depuis prestashop fonctionnent
                            if (gender != null)
                            {
                                // Gender 0 maps to Homme and 1 to Femme. Any other value leaves
                                // the stored sex untouched.
                                switch (gender)
                                {
                                    case 0:
                                        c.SetMembreSexe(Sexe.Homme);
                                        break;
                                    case 1:
                                        c.SetMembreSexe(Sexe.Femme);
                                        break;
                                }
                            }

                            // Empty strings never clear stored data. Only non-empty values are
                            // written.
                            if (title != null && title != "")
                                c.SetMembreIdent(title);

                            if (lastname != null && lastname != "")
                                c.SetMembreNom(lastname);

                            if (firstname != null && firstname != "")
                                c.SetMembrePrenom(firstname);

                            if (mail != null && mail != "")
                                c.SetMembreMail(mail);

                            if (notes != null && notes != "")
                                c.SetMembreMemo(notes);

                            // optin is 0 by default, so a customer element without optin removes
                            // the client from diffusion list 32768, while any non-zero value adds
                            // it. This is the same list PrepareClient reads back as optin.
                            if (optin != null)
                            {
                                if (optin == 0)
                                {
                                    c.RemoveListDiffustion(32768);
                                }
                                else
                                {
                                    c.AddListDiffustion(32768);
                                }
                            }

                            if (birthday != null)
                            {
                                // Birthdays in 1900 or earlier are ignored.
                                if (birthday.Value.Year > 1900)
                                {
                                    c.SetMembreDateDeNaissance(birthday);
                                }
                            }

                            // Saving only on change avoids rewriting clients that the shop sent
                            // back unchanged.
                            if (c.IsChanged())
                            {
                                if (c.IsCreation())
                                {
                                    ctx.Logs.Info("Importation du nouveau client {0}", mail);
                                }
                                else
                                {
                                    ctx.Logs.Info("Importation des changements pour le client {0}", mail);
                                }

                                c.Sauvegarde(ctx, true);
                            }
                        }
                        catch (Exception e)
                        {
                            ctx.Logs.Error(e, "Erreur lors de l'importation du client {0}", mail);
                        }
                    }
                }
            }
        }

        [XmlRoot("order")]
        public class OrderImport
        {
            [XmlAttribute("id")]
            public int id;

            /// <summary>
            /// A SQL-style date-time string, parsed by StringSQL.FromSQLDateTime during import.
            /// </summary>
            public string date;

            public string reference;

            public string mail;

            public string payment = "?";

            public decimal total_discounts_tax_incl;

            public decimal total_discounts_tax_excl;

            public decimal total_products_tax_incl;

            public decimal total_products_tax_excl;

            public decimal total_shipping_tax_incl;

            public decimal total_shipping_tax_excl;

            public decimal total_shipping_tax_rate;

            public decimal total_wrapping_tax_incl;

            public decimal total_wrapping_tax_excl;

            public decimal total_wrapping_tax_rate;

            public decimal total_tax_incl;

            public decimal total_paid;

            [XmlArrayItem("voucher")]
            public Voucher[] vouchers;

            [XmlArrayItem("payment")]
            public Payment[] payments;

            [XmlArrayItem("product")]
            public Detail[] details;

            /// <summary>
            /// One ordered product line. The "sku" attribute lands in the field ean and the "ean13"
            /// attribute in gencode. Import looks them up as type-0 and type-1 codes respectively.
            /// </summary>
            public class Detail
            {
                [XmlAttribute("sku")]
                public string ean = "";

                [XmlAttribute("ean13")]
                public string gencode = "";

                public string warehouse;

                public int qty;

                public decimal tax_rate;

                public decimal product_price_tax_excl;

                public decimal product_price_tax_incl;

                public decimal unit_price_tax_excl;

                public decimal unit_price_tax_incl;

                public decimal total_price_tax_excl;

                public decimal total_price_tax_incl;

                public decimal reduction_percent;

                public decimal reduction_amount_tax_excl;

                public decimal reduction_amount_tax_incl;
            }

            /// <summary>
            /// One payment: the type attribute selects the back-office payment mode, date is a
            /// SQL-style date string, tid is stored as the transaction id, devise holds the
            /// foreign-currency amount, and the element text is the amount.
            /// </summary>
            public class Payment
            {
                [XmlAttribute("type")]
                public string type;

                [XmlAttribute("date")]
                public string date;

                [XmlAttribute("tid")]
                public string transactionId;

                [XmlAttribute("devise")]
                public decimal otherCurrencyAmount;

                [XmlText]
                public decimal amount;
            }

            /// <summary>
            /// A voucher used on the order. An empty code makes Import record it as a till discount
            /// rather than a voucher payment.
            /// </summary>
            public class Voucher
            {
                [XmlAttribute("code")]
                public string code;

                [XmlText]
                public decimal amount;
            }

            /// <summary>
            /// Turns one shop order into a back-office internet sale. It skips orders already
            /// imported, orders too old, and orders whose label already appears on a sale. It
            /// creates the sale day, the debit, the customer card, product lines, shipping and
            /// wrapping lines, payments, vouchers and discounts. Finally it balances details
            /// against payments before saving. Any exception is logged and the order is skipped, so
            /// the rest of the import continues.
            /// </summary>
            public void Import(LinkApi lnkApi, ContexteMetier ctx)
            {
                // Orders without a reference or product lines are ignored silently.
                if (reference == null) return;
                if (details == null) return;

                var configuration = lnkApi.Configuration;

                using (ctx.Logs.Do("Importation de la commande #{0}", reference))
                {
                    var prefix = string.Format("Commande PrestaShop {0} #{1}", configuration.CodedNoSite, reference);

                    try
                    {
                        // Two tag forms are checked, "prestashop:{site}/{id}" and
                        // "prestashop:{site}/{id}-{reference}". Finding a debit under either one
                        // skips the order. The second form is the one written on the new sale
                        // below.
                        var tag = string.Format("prestashop:{0}/{1}", configuration.CodedNoSite, id);
                        // The loop body returns on the first debit found, so it works as a "has
                        // any" test.
                        foreach (var debit in MetierDebit.LoadTag(ctx, tag, true, true))
                        {
                            return;
                        }

                        tag = string.Format("prestashop:{0}/{1}-{2}", configuration.CodedNoSite, id, reference);

                        if (MetierDebit.LoadTag(ctx, tag, true, true).Count > 0)
                            return;

                        // The order date is converted to local time. The sale date then takes the
                        // first payment's date when there is one, and is later clamped so it is
                        // never in the future.
                        var moment = StringSQL.FromSQLDateTime(date);
                        var orderDate = moment.ToLocalTime();
                        var dateVte = orderDate;

                        if (payments != null)
                        {
                            foreach (var p in payments)
                            {
                                var momentp = StringSQL.FromSQLDateTime(p.date);
                                dateVte = momentp.ToLocalTime();
                                break;
                            }
                        }

                        // pas de vente dans le futur
                        if (dateVte > DateTime.Now)
                            dateVte = DateTime.Now;

                        // pas de vente trop vielle
                        var now = DateTime.UtcNow;
                        // OrderBarrier is a number of months. With 6, a sale dated more than six
                        // months before now is skipped with a warning rather than imported.
                        var oldestDate = now.AddMonths(-configuration.Config.OrderBarrier);

                        if (dateVte < oldestDate)
                        {
                            ctx.Logs.Warning("La commande {0}/{1} a été ignorée car elle est trop ancienne ({2}, antériorité de {3} mois maximum)", id, reference, dateVte.ToShortDateString(), configuration.Config.OrderBarrier);
                            return;
                        }

                        // Suppression du blocage d'import en doublons, à cause des commandes en import simultané (cas TB 43411, cas CS 21000) !
                        var okToImport = true;
                        // Any sale line dated on or after the sale date whose label is "Commande
                        // PrestaShop {site} n°{id}", alone or followed by a space, a comma or a
                        // hyphen, blocks the import. For site 12 and id 345, "...12 n°345" and
                        // "...12 n°345-1" match, but "...12 n°3456" does not.
                        ctx.SQLReader(string.Format(
                                @"SELECT l.no_ligvte 
                                                FROM ligvte AS l LEFT JOIN entvte AS e ON (e.no_entvte = l.no_entvte) 
                                                WHERE e.date_vte >= '{1}' AND (
                                                    l.libelle ILIKE '{0}' OR 
                                                    l.libelle ILIKE '{0} %' OR 
                                                    l.libelle ILIKE '{0},%' OR 
                                                    l.libelle ILIKE '{0}-%')",
                            FormatString.SqlEscape(string.Format("Commande PrestaShop {0} n°{1}", configuration.CodedNoSite, id)),
                            StringSQL.FormatSQLDate(dateVte)),
                            (result) =>
                            {
                                okToImport = false;
                            });
                        if (!okToImport)
                        {
                            return;
                        }

                        // Traçabilité NF525
                        ctx.Logs.NF525.Audit140_ImportationDonnees(tag);

                        // Gets or creates the sale day for the sale date, reference store and
                        // till, and saves it before the debit is attached.
                        var jv = MetierJourneeVente.AutoCreateVente(ctx, dateVte, configuration.NoMagasinRef, (short)configuration.CodeCaisse, true);
                        jv.Sauvegarde(ctx, true);

                        ctx.Logs.Info("Importation de la commande #{0} du {1} en date du {2}", reference, orderDate.ToShortDateString(), jv.GetEntVteDateVte().ToShortDateString());

                        // The label and tag set here are what later runs use to recognise this
                        // order. The sale is also flagged as an internet sale.
                        var vte = jv.CreateDebit(ctx, configuration.NoVendeur, false);
                        vte.SetLigVteLibelle(prefix);
                        vte.SetLigVteTag(tag);
                        vte.SetVenteInternet(true);

                        if (mail != null && mail.Trim() != "")
                        {
                            // Links the sale to the member found by this mail. When no card can be
                            // attached, a card of the configured type is created for that member
                            // and the attachment is tried again.
                            var client = MetierClient.LoadMail(ctx, mail);

                            if (client.GetMembreNoMembre() != null)
                            {
                                vte.AddCarte(ctx, null, client.GetMembreNoMembre());

                                if (!vte.IsCarte())
                                {
                                    var carte = new MetierCarteClient();
                                    carte.SetCarteClientDateEmit(dateVte);
                                    carte.SetCarteClientNoTypeCarte(ctx, configuration.NoTypeCarte);
                                    carte.SetCarteClientNoMembre(client.GetMembreNoMembre());
                                    carte.Sauvegarde(ctx, false);
                                    vte.AddCarte(ctx, null, client.GetMembreNoMembre());
                                }
                            }
                        }

                        // Fix qui vérifie que le total des détails = total réglements. S'il manque un réglement (prix payé > tout le reste), on complète par un réglement "remise caisse" 
                        // Mais si on a un réglement en trop (prix payé < tout le reste) alors on crée un détail "Divers" complémentaire
                        var totalDetails = 0m;
                        // These running totals feed the balancing step after payments. Details are
                        // summed from their final PVT values, and payments from the amounts
                        // actually recorded.
                        var totalReglements = 0m;
                        foreach (var detail in details)
                        {
                            var eantype = -1;
                            string code_found = null;
                            // Searches for a code matching the sku as a type-0 code or the ean13
                            // as a type-1 code, limited to codes tied to a model variant and a
                            // real size label. Once a type-0 row has been seen, eantype is 0 and
                            // later rows are ignored, so an sku match is kept. Otherwise the last
                            // matching row wins.
                            ctx.SQLReader(string.Format(
                                            @"SELECT c.type, c.code, cc.no_critmod, cc.no_libtaille                                            
                                            FROM code AS c
                                            LEFT JOIN critcode AS cc ON (cc.no_code = c.no_code)
                                            LEFT JOIN libtaille AS lt USING(no_libtaille)
                                            LEFT JOIN critmod AS cr ON (cr.no_critmod = cc.no_critmod)
                                            LEFT JOIN modele AS m ON (m.no_modele = cr.no_modele)
                                            WHERE ((c.type = 0 AND c.code = '{0}') OR (c.type = 1 AND c.code = '{1}')) AND cc.no_critmod IS NOT NULL AND cc.no_libtaille IS NOT NULL AND lt.libelle <> '.' AND lt.libelle <> ''",
                                            FormatString.SqlEscape(detail.ean),
                                            FormatString.SqlEscape(detail.gencode),
                                            configuration.NoPaysMagRef),
                                            result =>
                                            {
                                                if (eantype != 0)
                                                {
                                                    eantype = result.DataReader.GetInt16(0);
                                                    code_found = result.DataReader.GetString(1).Trim();
                                                }
                                            });

                            // When nothing matched, the raw ean13 is tried, then the sku. A line
                            // with neither becomes a miscellaneous item priced at its product
                            // price.
                            if (code_found == null)
                            {
                                code_found = detail.gencode;

                                if (code_found == null || code_found.Trim() == "")
                                    code_found = detail.ean;
                            }

                            MetierDebit.DetVte det;
                            if (code_found == null || code_found.Trim() == "")
                            {
                                det = vte.AddDetail(ctx, configuration.RFS_Divers.No, detail.qty, detail.product_price_tax_incl);
                            }
                            else
                            {
                                //on ajoute le taux de TVA sur le détail avant de l'ajouter au document
                                det = vte.AddDetail(ctx, code_found, TAction.aRien, detail.qty, detail.product_price_tax_incl);
                            }
                            // The rate is given in percent, so 20 gives a multiplier of 1.20.
                            det.Taxe1 = 1 + detail.tax_rate / 100;
                            //on remet le prix d'origine qui est en TTC (puisque c'est un e-commerce)
                            det.PVT = System.Math.Round(detail.total_price_tax_incl, 2);
                            totalDetails += det.PVT;
                        }

                        if (total_shipping_tax_incl != 0)
                        {
                            // Shipping and wrapping become extra lines only when non-zero, each
                            // with its own tax rate.
                            var fdp = vte.AddDetail(ctx, configuration.RFS_FraisDePort.No, 1, total_shipping_tax_incl);
                            fdp.Taxe1 = 1 + total_shipping_tax_rate / 100;
                            totalDetails += fdp.PVT;
                        }
                        if (total_wrapping_tax_incl != 0)
                        {
                            var wrap = vte.AddDetail(ctx, configuration.RFS_Emballage.No, 1, total_wrapping_tax_incl);
                            wrap.Taxe1 = 1 + total_wrapping_tax_rate / 100;
                            totalDetails += wrap.PVT;
                        }

                        // Réglements
                        if (payments == null || payments.Length < 1)
                        {
                            // Without payment items, one payment is built from total_paid, the
                            // order date and the payment field, which is "?" when that element is
                            // absent.
                            payments = new Payment[]
                            {
                                new Payment() {date = date, amount = total_paid, type = payment}
                            };
                        }

                        foreach (var pay in payments)
                        {
                            // The payment type text is mapped to a back-office payment mode by the
                            // configuration. Foreign-currency amounts are recorded alongside the
                            // local amount.
                            var noreg = configuration.GetNoReglementFor(ctx, pay.type);
                            var mod = vte.AddModReg(noreg, pay.amount);

                            if (pay.transactionId != null && pay.transactionId != "")
                                mod.TransacId = pay.transactionId;

                            if (pay.otherCurrencyAmount != 0)
                                mod.SetDevise(pay.otherCurrencyAmount, pay.amount);

                            totalReglements += pay.amount;
                        }

                        //ajout des remises précédentes sur les montants des bons d'achat
                        if (vouchers != null)
                        {
                            // A voucher without a code is recorded as a till discount. A coded
                            // voucher is first matched against existing vouchers. When that fails,
                            // a generic "voucher" payment is added. In both cases the amount is
                            // forced to the shop's value.
                            foreach (var v in vouchers)
                            {
                                if (v.code == null || v.code == "")
                                {
                                    vte.AddModReg(configuration.GetNoReglementFor(ctx, "remise_caisse"), v.amount);
                                    totalReglements += v.amount;
                                }
                                else
                                {
                                    var mod = vte.AddBonModReg(ctx, v.code);

                                    if (mod == null)
                                        mod = vte.AddModReg(configuration.GetNoReglementFor(ctx, "voucher"), v.amount);

                                    mod.Rg = v.amount;

                                    totalReglements += mod.Rg;
                                }
                            }
                        }

                        if (total_discounts_tax_incl != 0)
                        {
                            // The order's overall discount, tax included, is recorded as one more
                            // till-discount payment.
                            vte.AddModReg(configuration.GetNoReglementFor(ctx, "remise_caisse"), total_discounts_tax_incl);
                            totalReglements += total_discounts_tax_incl;
                        }

                        // Worked example: products 100.00 plus shipping 5.90 give 105.90. With
                        // payments of 100.00, a till-discount payment of 5.90 is added. If
                        // payments totalled 110.00 instead, a miscellaneous line of 4.10 would be
                        // added. Both totals are rounded to cents first, so sub-cent drift never
                        // triggers either case.
                        totalDetails = System.Math.Round(totalDetails, 2);
                        totalReglements = System.Math.Round(totalReglements, 2);
                        if (totalDetails != totalReglements)
                        {
                            if (totalReglements < totalDetails)
                            {
                                //un réglement a manqué (arrondi), on le remplace par la valeur du détail puisqu'il est + précis
                                vte.AddModReg(configuration.GetNoReglementFor(ctx, "remise_caisse"), totalDetails - totalReglements);
                            }
                            else
                            {
                                //cas WTF: un réglement est plus gros que l'ensemble des détails de la commande -> on ajoute un détail divers complémentaire pour arriver au même total
                                vte.AddDetail(ctx, configuration.RFS_Divers.No, 1, totalReglements - totalDetails);
                            }
                        }

                        vte.SetNomLogiciel("PrestaShop LinkApi");

                        // The sale is saved with the same false flag used for the card above,
                        // while the sale day was saved with true.
                        vte.Sauvegarde(ctx, false);
                    }
                    catch (Exception e)
                    {
                        ctx.Logs.Error(e, "Erreur lors de l'importation de la commande #{0}", reference);
                    }
                }
            }
        }

        /// <summary>
        /// Common base for renderable items that carry a number, so IsAlreadyInList can compare
        /// them by No.
        /// </summary>
        private abstract class InfoNoRenderer
        {
            public string No;

            public abstract void Render(XmlWriter xmlOutput);
        }

        /// <summary>
        /// One of the four classification levels of a variant. Render writes the level element with
        /// an optional colour attribute, followed by a "g_" element holding the generic name. An
        /// empty label writes nothing at all, not even the generic name.
        /// </summary>
        private class InfoNiveau
        {
            public string Elt;
            public string No;
            public string Libelle;
            public string GenericName;
            public string Couleur;

            public InfoNiveau(string elt, string no, string libelle, string generic_name, string color)
            {
                Elt = elt;
                No = no;
                Libelle = libelle;
                GenericName = generic_name;
                Couleur = color;
            }

            public void Render(XmlWriter xmlOutput)
            {
                if (Libelle == null || Libelle == "")
                    return;

                xmlOutput.WriteStartElement(Elt);
                if (Couleur != null && Couleur != "")
                {
                    xmlOutput.WriteAttributeString("color", Couleur);
                }
                xmlOutput.WriteString(Libelle);
                xmlOutput.WriteEndElement();

                if (GenericName != "" && GenericName != null)
                {
                    xmlOutput.WriteStartElement("g_" + Elt);
                    if (Couleur != null && Couleur != "")
                    {
                        xmlOutput.WriteAttributeString("color", Couleur);
                    }
                    xmlOutput.WriteString(GenericName);
                    xmlOutput.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// A category node that may point to a parent. Render nests the parent's category element
        /// inside this one before its own name, so a full chain is written child-first. A node with
        /// an empty label writes nothing, but its children still render and simply omit that level.
        /// </summary>
        private class InfoCategory : InfoNoRenderer
        {
            public InfoCategory Parent;
            public string Elt;
            public string Libelle;
            public bool Published;

            public InfoCategory(string elt, string no, string libelle, InfoCategory parent = null)
            {
                Elt = elt;
                No = no;
                Libelle = libelle;
                Parent = parent;
            }

            /// <summary>
            /// Marks this node and every ancestor as published. PrepareClassification uses this so
            /// that a published leaf keeps its whole chain online.
            /// </summary>
            public void SetPublished()
            {
                Published = true;
                if (Parent != null)
                    Parent.SetPublished();
            }

            /// <summary>
            /// Example with one parent: the output is category(type, ref=child) containing
            /// category(type, ref=parent, name P), followed by name C.
            /// </summary>
            public override void Render(XmlWriter xmlOutput)
            {
                if (Libelle == null || Libelle == "")
                    return;

                xmlOutput.WriteStartElement("category");
                xmlOutput.WriteAttributeString("type", Elt);
                xmlOutput.WriteAttributeString("ref", No);

                if (Parent != null)
                    Parent.Render(xmlOutput);

                xmlOutput.WriteElementString("name", Libelle);

                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// A numbered label rendered as an element with a ref attribute. With a parent, the
        /// parent's element is nested first and the label follows as a name element. Without one,
        /// the label is a name element or plain text depending on DisplayNameTag. A deleted item
        /// writes deleted="1" and omits its own name.
        /// </summary>
        private class InfoRefLib : InfoNoRenderer
        {
            public InfoRefLib Parent;
            public string Elt;
            public string Libelle;
            public bool DisplayNameTag;
            public bool Deleted;

            public InfoRefLib(string elt, string no, string libelle, InfoRefLib parent = null, bool displayNameTag = false)
            {
                Elt = elt;
                No = no;
                Libelle = libelle;
                Parent = parent;
                DisplayNameTag = displayNameTag;
            }

            public override void Render(XmlWriter xmlOutput)
            {
                if (Libelle == null || Libelle == "")
                    return;

                xmlOutput.WriteStartElement(Elt);
                xmlOutput.WriteAttributeString("ref", No);

                if (Deleted)
                    xmlOutput.WriteAttributeString("deleted", "1");

                if (Parent != null)
                {
                    Parent.Render(xmlOutput);

                    if (!Deleted)
                        xmlOutput.WriteElementString("name", Libelle);
                }
                else if (!Deleted)
                {
                    if (DisplayNameTag)
                    {
                        xmlOutput.WriteElementString("name", Libelle);
                    }
                    else
                    {
                        xmlOutput.WriteString(Libelle);
                    }
                }

                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// One sellable variant row of a model, holding size, codes, prices, location and photos.
        /// Only published rows read their levels, prices and photos. An unpublished variant is
        /// rendered as a bare article with a deleted marker, so its Niveaux entries stay null and
        /// are never read.
        /// </summary>
        private class InfoDeclinaison
        {
            public string Reference;
            public string Ean;
            public string Taille;
            public int TailleOrdre;
            public decimal PA;
            public decimal PVA;
            public string Zonage;
            public InfoNiveau[] Niveaux = new InfoNiveau[4];
            public string PhotosList;
            public bool Published;

            public InfoDeclinaison(LinkApi lnkApi, IDataReader data, PhotosManager photoManager)
            {
                Published = ExtDataReader.GetBoolean(data, "published");
                Reference = ExtDataReader.GetString(data, "ref");
                Ean = ExtDataReader.GetString(data, "ean13");

                if (Published)
                {
                    // The size label is upper-cased, and its ordering number becomes the size
                    // position attribute.
                    Taille = ExtDataReader.GetString(data, "lt_libelle").ToUpper();
                    TailleOrdre = ExtDataReader.GetInt32(data, "lt_ordre");

                    // Each level reads columns such as "niv2_no_niveau2", preferring the
                    // site-specific label "siniv2_libelle" over "niv2_libelle".
                    for (int i = 1; i <= 4; i++)
                    {
                        var sub = "niv" + i.ToString() + "_";

                        Niveaux[i - 1] = new InfoNiveau("lvl" + i.ToString(),
                                                ExtDataReader.GetString(data, sub + "no_niveau" + i),
                                                ExtDataReader.GetFirstNonEmpty(data, "si" + sub + "libelle", sub + "libelle").UcFirst(),
                                                ExtDataReader.GetString(data, "si" + sub + "generic_name").UcFirst(),
                                                ExtDataReader.GetString(data, "si" + sub + "code_couleur"));
                    }

                    // The purchase price is read only when the PAHT option is set. Otherwise PA
                    // stays 0 and Render omits it.
                    if ((lnkApi.Configuration._SpecificConfig.Options & PrestaShopSyncOptions.PAHT) == PrestaShopSyncOptions.PAHT)
                    {
                        PA = ExtDataReader.GetDecimal(data, "art_paht");
                    }
                    if ((lnkApi.Configuration._SpecificConfig.Options & PrestaShopSyncOptions.DontManagePrice) != PrestaShopSyncOptions.DontManagePrice)
                    {
                        // The stored sale price includes tax and is divided by one plus the
                        // model's rate. For example, 120 at a rate of 0.2 becomes 100. LoadTauxTVA
                        // must have run first.
                        PVA = ExtDataReader.GetDecimal(data, "art_pva") / (1 + lnkApi.GetTauxTVA(ExtDataReader.GetString(data, "mo_taxes")));
                    }
                    // The variant's own location wins. The model's location is the fallback when
                    // the variant has none.
                    Zonage = ExtDataReader.GetString(data, "crit_zonage");
                    if (Zonage == null || Zonage.Trim() == "")
                    {
                        Zonage = ExtDataReader.GetString(data, "mo_zonage");
                    }

                    // Photos are listed, and queued for upload through the shared PhotosManager,
                    // only when the site accepts photos.
                    if (lnkApi._Informations.accept_photos > 0)
                    {
                        PhotosList = ExtDataReader.GetString(data, "photos");
                        photoManager.Add(PhotosList);
                    }
                }
            }

            public void Render(XmlWriter xmlOutput)
            {
                xmlOutput.WriteStartElement("article");
                xmlOutput.WriteAttributeString("sku", Reference);

                if (Ean != null && Ean != "")
                {
                    xmlOutput.WriteAttributeString("ean", Ean);
                }

                if (Published)
                {
                    foreach (var n in Niveaux)
                    {
                        // on ne met pas en ligne le niveau toutes séries (16384) : inintéressant
                        if (n.No != "16384")
                        {
                            n.Render(xmlOutput);
                        }
                    }

                    // The size position lets the shop sort sizes by their back-office order rather
                    // than by label.
                    xmlOutput.WriteStartElement("size");
                    xmlOutput.WriteAttributeString("position", TailleOrdre.ToString());
                    xmlOutput.WriteString(Taille);
                    xmlOutput.WriteEndElement();

                    if (Zonage != null)
                    {
                        xmlOutput.WriteElementString("location", Zonage.Trim());
                    }

                    // Prices are written with invariant culture and five decimals, so 100 becomes
                    // "100.00000". A zero price is not sent.
                    if (PA > 0)
                    {
                        xmlOutput.WriteElementString("wp", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}", PA));
                    }

                    if (PVA > 0)
                    {
                        xmlOutput.WriteElementString("sp", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}", PVA));
                    }

                    // The photos element is written for every published variant, empty when there
                    // are no photos.
                    xmlOutput.WriteElementString("photos", PhotosList);
                }
                else
                {
                    xmlOutput.WriteAttributeString("deleted", "1");
                }

                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// Accumulates every variant row of one product group, keyed by No, before rendering it as
        /// a product element. The constructor takes descriptive data from the first row. Add
        /// collects collections, seasons, the publish date and variants from every row. Render
        /// writes product details only when at least one variant is published, but always lists all
        /// variants.
        /// </summary>
        private class InfoModele
        {
            private LinkApi LnkApi;
            private PhotosManager PhotoManager;
            public string No;
            public string NoModele;
            public TypeModeles TypeModele;
            public string CodeModele;
            public string Libelle;
            public InfoRefLib Marque;
            public List<InfoCategory> Categories = new List<InfoCategory>();
            public List<InfoCategory> Collections = new List<InfoCategory>();
            public List<InfoCategory> Saisons = new List<InfoCategory>();
            public List<InfoRefLib> Themes = new List<InfoRefLib>();
            public int[] Volume;
            public int Poids;
            public DateTime? DateFirstPublish;
            public string NoGroupeTaxes;
            public string CodePaysTaxes;
            public decimal TauxTaxe;
            public decimal Ecotaxe;
            public string Zonage;
            public string MetaDescription;
            public string Description;
            public string GrilleTaille;

            /// <summary>
            /// Linear search by No. The lists are per model and small.
            /// </summary>
            private static bool IsAlreadyInList(IEnumerable<InfoNoRenderer> list, string no)
            {
                if (list != null)
                {
                    foreach (var li in list)
                    {
                        if (li.No == no)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }

            public List<InfoDeclinaison> Declinaisons = new List<InfoDeclinaison>();

            internal InfoModele(LinkApi lnkApi, IDataReader data, PhotosManager photoManager, ClassificationManager classificationManager)
            {
                LnkApi = lnkApi;
                PhotoManager = photoManager;
                No = ExtDataReader.GetString(data, "no");
                NoModele = ExtDataReader.GetString(data, "mo_no_modele");
                CodeModele = ExtDataReader.GetString(data, "mo_code_modele");
                Libelle = ExtDataReader.GetFirstNonEmpty(data, "simo_libelle", "mo_libelle", "mo_code_modele");
                GrilleTaille = ExtDataReader.GetString(data, "grtaille_libelle");

                // Each level number in _ModeleDefinition appends its non-empty label to the
                // reference. For example, code "ABC" with one defined level labelled "Red" becomes
                // "ABC - Red". With ConcatenateLevelsInName, the same labels are also appended to
                // the name, separated by spaces.
                if (lnkApi.Configuration._SpecificConfig._ModeleDefinition != null && lnkApi.Configuration._SpecificConfig._ModeleDefinition.Length > 0)
                {
                    foreach (var aff in lnkApi.Configuration._SpecificConfig._ModeleDefinition)
                    {
                        var niveau = ExtDataReader.GetFirstNonEmpty(data, "siniv" + aff + "_libelle", "niv" + aff + "_libelle");

                        if (niveau != null && niveau.Trim() != "")
                            CodeModele = CodeModele + " - " + niveau.Trim();
                    }

                    if ((lnkApi.Configuration._SpecificConfig.Options & PrestaShopSyncOptions.ConcatenateLevelsInName) == PrestaShopSyncOptions.ConcatenateLevelsInName)
                    {
                        foreach (var aff in lnkApi.Configuration._SpecificConfig._ModeleDefinition)
                        {
                            var niveau = ExtDataReader.GetFirstNonEmpty(data, "siniv" + aff + "_libelle", "niv" + aff + "_libelle");

                            if (niveau != null && niveau.Trim() != "")
                                Libelle = Libelle + " " + niveau.Trim();
                        }
                    }
                }

                // The brand renders as text inside a manufacturer element, since it has no parent
                // and no name tag.
                Marque = new InfoRefLib("manufacturer", ExtDataReader.GetString(data, "ma_no_marque"), ExtDataReader.GetFirstNonEmpty(data, "sima_libelle", "ma_nom"));

                // The four fixed categories come first. The model's classification chain is
                // appended from the shared ClassificationManager when one exists. That instance is
                // shared between models and with PrepareClassification, so its Published flag is
                // shared too.
                Categories.Add(new InfoCategory("c1", ExtDataReader.GetString(data, "cat1_no_categorie1"), ExtDataReader.GetFirstNonEmpty(data, "sicat1_libelle", "cat1_libelle")));
                Categories.Add(new InfoCategory("c2", ExtDataReader.GetString(data, "cat2_no_categorie2"), ExtDataReader.GetFirstNonEmpty(data, "sicat2_libelle", "cat2_libelle")));
                Categories.Add(new InfoCategory("c3", ExtDataReader.GetString(data, "cat3_no_categorie3"), ExtDataReader.GetFirstNonEmpty(data, "sicat3_libelle", "cat3_libelle")));
                Categories.Add(new InfoCategory("c4", ExtDataReader.GetString(data, "cat4_no_categorie4"), ExtDataReader.GetFirstNonEmpty(data, "sicat4_libelle", "cat4_libelle")));

                var cat = classificationManager.GetInfoCategory(ExtDataReader.GetString(data, "mo_no_classification"));
                if (cat != null)
                {
                    Categories.Add(cat);
                }

                // Each record comes from the themes subquery and has seven ';' fields: theme
                // number, theme quarantine, theme label, site label, group number, group
                // quarantine, group label. The query replaces ';' inside labels with ',', so only
                // malformed records fail the length check. A group is marked deleted when its
                // quarantine value is not "0".
                var themes = ExtDataReader.GetString(data, "themes");
                if (themes != null)
                {
                    foreach (var t in themes.Split('¤'))
                    {
                        var parts = t.Split(';');

                        if (parts.Length == 7)
                        {
                            var theme = new InfoRefLib("grouptag", parts[4], parts[6], null, true);
                            theme.Deleted = parts[5] != "0";
                            // The tag label is chosen by PremiereChaineNonVide from the site label
                            // and then the base label, in that order, and it renders nested inside
                            // its group.
                            var tag = new InfoRefLib("tag", parts[0], FormatString.PremiereChaineNonVide(parts[3], parts[2]), theme, true);
                            Themes.Add(tag);
                        }
                    }
                }

                // The volume array is read as depth, width and height at indexes 0, 1 and 2.
                // Render divides each by 10, so 300 is sent as "30.00".
                Volume = ExtDataReader.GetValue(data, "mo_volume") as int[];
                if (ExtDataReader.GetValue(data, "mo_poids") != null)
                {
                    // Render divides the weight by 1000, so 1500 is sent as "1.50". A zero weight
                    // is omitted.
                    Poids = ExtDataReader.GetInt32(data, "mo_poids");
                }

                CodePaysTaxes = lnkApi.Configuration.PaysMagRefISOCode;
                var idTaxesMetier = ExtDataReader.GetString(data, "mo_taxes");
                // The model's tax group is mapped to the shop's tax rule. A missing group converts
                // to 0 through Convert.ToInt64. The rate is shown as a percentage, so 0.2 becomes
                // 20.
                NoGroupeTaxes = lnkApi.Configuration._SpecificConfig.GetGroupeTaxeOnPrestaShop(System.Convert.ToInt64(idTaxesMetier));
                TauxTaxe = lnkApi.GetTauxTVA(idTaxesMetier) * 100;

                Ecotaxe = ExtDataReader.GetDecimal(data, "mo_ecotaxeht");
                MetaDescription = ExtDataReader.GetString(data, "simo_summary");
                Description = ExtDataReader.GetString(data, "simo_description");
                // The flag word is read as TypeModeles. The software-product bit makes Render emit
                // the type "service".
                TypeModele = (TypeModeles)ExtDataReader.GetInt32(data, "mo_flag");
                Zonage = ExtDataReader.GetString(data, "mo_zonage");
            }

            /// <summary>
            /// Collections and seasons are added once per number. The publish date is computed row
            /// by row and the latest one is kept.
            /// </summary>
            public void Add(IDataReader data)
            {
                if (!IsAlreadyInList(Collections, ExtDataReader.GetString(data, "col_no_collection")))
                {
                    Collections.Add(new InfoCategory("collection", ExtDataReader.GetString(data, "col_no_collection"), ExtDataReader.GetFirstNonEmpty(data, "col_libelle")));
                }

                if (!IsAlreadyInList(Saisons, ExtDataReader.GetString(data, "saison_no_saison")))
                {
                    Saisons.Add(new InfoCategory("season", ExtDataReader.GetString(data, "saison_no_saison"), ExtDataReader.GetFirstNonEmpty(data, "saison_libelle")));
                }

                // A publish date in 2010 or earlier falls back to the first-publish date. A
                // missing value becomes "2001-01-01", which is kept as is. A year of 2000 or
                // earlier becomes the first day of 2000. Across rows, DateFirstPublish keeps the
                // most recent result.
                var date = StringSQL.FromSQLDateTime(ExtDataReader.GetString(data, "date_publish") ?? "2001-01-01 00:00:00");
                if (date.Year <= 2010)
                    date = StringSQL.FromSQLDateTime(ExtDataReader.GetString(data, "date_first_publish") ?? "2001-01-01 00:00:00");
                if (date.Year <= 2000)
                    date = new DateTime(2000, 1, 1);
                if (DateFirstPublish == null || date > DateFirstPublish.Value)
                {
                    DateFirstPublish = date;
                }

                Declinaisons.Add(new InfoDeclinaison(LnkApi, data, PhotoManager));
            }

            /// <summary>
            /// A model whose variants are all unpublished is written as a product element without
            /// details. Its articles all carry deleted markers.
            /// </summary>
            public void Render(XmlWriter xmlOutput)
            {
                var at_least_one = false;
                foreach (var dc in Declinaisons)
                {
                    at_least_one |= dc.Published;
                }

                xmlOutput.WriteStartElement("product");

                if (at_least_one)
                {
                    xmlOutput.WriteAttributeString("group", NoModele);
                    // The reference is sent upper-cased.
                    xmlOutput.WriteElementString("reference", CodeModele.ToUpper());
                    xmlOutput.WriteElementString("name", Libelle);

                    if ((TypeModele & TypeModeles.tmSoftwareProduct) == TypeModeles.tmSoftwareProduct)
                    {
                        xmlOutput.WriteElementString("type", "service");
                    }

                    if (Zonage != null)
                    {
                        xmlOutput.WriteElementString("location", Zonage.Trim());
                    }

                    if (DateFirstPublish != null)
                    {
                        xmlOutput.WriteElementString("date_add", DateFirstPublish.Value.ToString("yyyy-MM-dd") + " 00:00:00");
                    }

                    if (GrilleTaille != null)
                    {
                        xmlOutput.WriteElementString("sizegrid", GrilleTaille);
                    }

                    Marque.Render(xmlOutput);

                    foreach (var c in Categories)
                    {
                        c.Render(xmlOutput);
                    }

                    foreach (var c in Saisons)
                    {
                        c.Render(xmlOutput);
                    }

                    foreach (var c in Collections)
                    {
                        c.Render(xmlOutput);
                    }

                    foreach (var t in Themes)
                    {
                        t.Render(xmlOutput);
                    }

                    if (Volume != null)
                    {
                        // Dimensions are sent only when at least one of them is non-zero.
                        if (Volume[0] != 0 || Volume[1] != 0 || Volume[2] != 0)
                        {
                            xmlOutput.WriteElementString("width", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", Volume[1] / 10m));
                            xmlOutput.WriteElementString("height", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", Volume[2] / 10m));
                            xmlOutput.WriteElementString("depth", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", Volume[0] / 10m));
                        }
                    }
                    if (Poids != 0)
                    {
                        xmlOutput.WriteElementString("weight", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", Poids / 1000m));
                    }

                    // The tax element carries the reference store's country code, the shop tax
                    // rule when one is mapped, and the rate in percent with two decimals.
                    xmlOutput.WriteStartElement("vat");
                    xmlOutput.WriteAttributeString("country", CodePaysTaxes);
                    if (NoGroupeTaxes != "" && NoGroupeTaxes != null)
                    {
                        xmlOutput.WriteAttributeString("rule", NoGroupeTaxes);
                    }

                    xmlOutput.WriteString(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", TauxTaxe));
                    xmlOutput.WriteEndElement();

                    xmlOutput.WriteElementString("ecotax", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}", Ecotaxe));

                    xmlOutput.WriteElementString("meta", MetaDescription);
                    xmlOutput.WriteElementString("description", Description);
                }

                xmlOutput.WriteStartElement("articles");
                foreach (var d in Declinaisons)
                {
                    d.Render(xmlOutput);
                }
                xmlOutput.WriteEndElement();

                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// Site information returned by api_info. A positive resync asks Sync for a full
        /// resynchronisation, and accept_photos gates every photo element and upload. The defaults
        /// apply when the JSON omits a field.
        /// </summary>
        public class LinkApiInformation
        {
            public int resync = 0;
            public int accept_photos = 1;
            public TaxesInformations[] Taxes;

            public class TaxesInformations
            {
                public string id_tax_rules_group;
                public string name;
            }
        }

        public class LinkApiVersion
        {
            public bool api_enabled;
            public bool support_zip;
            public string version;
            public int max_upload;

            private Version _api_version;

            /// <summary>
            /// Parsed lazily from version and cached. It is null while version is null.
            /// </summary>
            public Version api_version
            {
                get
                {
                    if (_api_version == null && version != null)
                    {
                        _api_version = new Version(version);
                    }

                    return _api_version;
                }
            }
        }

        /// <summary>
        /// Error document recognised by SendToAPI when a body starts with {"error":.
        /// </summary>
        public class LinkApiError
        {
            public int error;
            public string msg;
        }

        /// <summary>
        /// One photo the server already holds, with its tag. Execute compares the tag to the local
        /// "md5-size" string to decide whether to resend the photo.
        /// </summary>
        public class LinkApiPhotosResponse
        {
            public UInt64 id_polaris;
            public string etag;
        }

        /// <summary>
        /// Reply to an enqueue call. The id chains the parts of a split upload.
        /// </summary>
        public class LinkAPIEnqueueResult
        {
            public string id;
            public int len;
        }

        /// <summary>
        /// Checkpoints keyed by element name, optionally with the "preprod_" prefix. The map is
        /// null until LoadSyncInfos runs, and LoadSyncInfos replaces it wholesale, discarding
        /// unsaved changes.
        /// </summary>
        private Dictionary<string, SyncInfo> _SyncInfos;
        /// <summary>
        /// JSON as last loaded or saved. SaveSyncInfos compares against it to skip writes when
        /// nothing changed.
        /// </summary>
        private string _SyncInfosStr;

        /// <summary>
        /// One checkpoint. LM is a timestamp text compared as text in SQL, so it must keep the
        /// "yyyy-MM-dd HH:mm:ss" layout, whose text order matches time order.
        /// </summary>
        public class SyncInfo
        {
            public string Elt;
            public string LM;

            /// <summary>
            /// Setting LM to the start of 2000 makes the next Syncer select every row modified
            /// since then, which amounts to a full export of that element.
            /// </summary>
            public void Reset()
            {
                LM = "2000-01-01 00:00:00";
            }

            public static SyncInfo Empty(string elt)
            {
                return new SyncInfo()
                {
                    Elt = elt,
                    LM = ""
                };
            }
        }

        /// <summary>
        /// Returns the live checkpoint object, so later changes to its LM are saved with the map.
        /// An unknown key is created with the year-2000 start date and registered so that it gets
        /// saved. _SyncInfos must already be loaded.
        /// </summary>
        public SyncInfo GetSyncInfo(string element)
        {
            var key = _PreprodMode ? "preprod_" + element : element;

            if (_SyncInfos.ContainsKey(key))
            {
                return _SyncInfos[key];
            }
            else
            {
                var info = new SyncInfo();
                info.Elt = key;
                info.LM = "2000-01-01 00:00:00";
                _SyncInfos.Add(key, info);
                return info;
            }
        }

        /// <summary>
        /// Interne - pour stockage des syncinfos
        /// </summary>
        internal void SaveSyncInfos(ContexteMetier ctx)
        {
            if (_SyncInfos == null)
                return;
            
            var serialized = SerializableJSON<IEnumerable<SyncInfo>>.ToJSON(_SyncInfos.Values);

            // on ne met à jour le fichier de synchro que si les "GetSyncInfo" ont modifié la dernière date de MAJ (LM)
            if (serialized != _SyncInfosStr)
            {
                // The row is identified by the configured site number.
                var inst = new InstructionUpdate("si_site", new Field("checkpoint", serialized), Configuration.NoSite.ToString());
                inst.DNRAM = true;

                ctx.SendToReplicateur(inst, Constantes.RepPriorities.repPrioHaute, Constantes.JobTypes.jobInformation);

                _SyncInfosStr = serialized;
            }
        }

        private void LoadSyncInfos(ContexteMetier ctx)
        {
            _SyncInfos = new Dictionary<string, SyncInfo>();

            var json = "";
            // If no row is found, json stays empty and the parse result decides whether the map
            // stays empty.
            ctx.SQLReader(string.Format("SELECT checkpoint FROM si_site WHERE no_si_site = {0}", Configuration.NoSite),
                r => json = r.DataReader.GetString(0));

            // A key present twice keeps its last entry.
            var list = SerializableJSON<SyncInfo[]>.LoadFromJSON(json);
            if (list != null)
            {
                foreach (var si in list)
                {
                    if (!_SyncInfos.ContainsKey(si.Elt))
                    {
                        _SyncInfos.Add(si.Elt, si);
                    }
                    else
                    {
                        _SyncInfos[si.Elt] = si;
                    }
                }
            }

            // Remembering the raw text lets SaveSyncInfos skip a write when nothing was changed
            // after loading.
            _SyncInfosStr = json;
        }

        /// <summary>
        /// Removing entries makes GetSyncInfo recreate them at the year-2000 start date, so those
        /// elements are fully re-exported on the next run. The result is saved immediately.
        /// </summary>
        private void SetResyncElements(ContexteMetier ctx, params string[] elements)
        {
            if (_SyncInfos == null)
            {
                LoadSyncInfos(ctx);
            }

            foreach (var element in elements)
            {
                if (_SyncInfos.ContainsKey(element))
                {
                    _SyncInfos.Remove(element);
                }
            }

            SaveSyncInfos(ctx);
        }

        /// <summary>
        /// Reloads the checkpoints and resets those of the selected groups, then saves at once so
        /// the reset survives even if the export fails. "warehouses" is reset by both the stock and
        /// the catalog groups.
        /// </summary>
        public void ResyncAll(ContexteMetier ctx, bool resyncCatalog = true, bool resyncStock = true, bool resyncClient = true)
        {
            LoadSyncInfos(ctx);

            if (resyncStock)
            {
                GetSyncInfo("warehouses").Reset();
                GetSyncInfo("stocks").Reset();
                GetSyncInfo("promos").Reset();
            }

            if (resyncCatalog)
            {
                GetSyncInfo("warehouses").Reset();

                GetSyncInfo("marques").Reset();
                GetSyncInfo("saisons").Reset();
                GetSyncInfo("collections").Reset();
                GetSyncInfo("categorie1").Reset();
                GetSyncInfo("categorie2").Reset();
                GetSyncInfo("categorie3").Reset();
                GetSyncInfo("categorie4").Reset();
                GetSyncInfo("classification").Reset();
                GetSyncInfo("produits").Reset();
            }

            if (resyncClient)
            {
                GetSyncInfo("bons").Reset();
                GetSyncInfo("clients").Reset();
                GetSyncInfo("adresses").Reset();
            }

            SaveSyncInfos(ctx);
        }

        /// <summary>
        /// One full run, in a fixed order. First, a resync requested by the site is applied to all
        /// groups and acknowledged with resync_ok=1. Next comes a resync requested by the caller.
        /// Then customer and order changes are imported, unless in preprod. Finally Execute builds
        /// and uploads a single document for the selected groups. resync comes from the api_info
        /// read in Init.
        /// </summary>
        public void Sync(ContexteMetier ctx, bool resyncAll = false, bool syncCatalog = true, bool syncStock = true, bool syncClient = true, bool importChange = true)
        {
            if (_Informations.resync > 0)
            {
                using (ctx.Logs.DoAndLog("Demande de synchronisation totale provenant du site"))
                {
                    ResyncAll(ctx);

                    SendToAPI(ctx, "api_info&resync_ok=1");
                }
            }


            if (resyncAll)
            {
                using (ctx.Logs.Do("Marquage de la synchronisation totale"))
                {
                    ResyncAll(ctx, syncCatalog, syncStock, syncClient);
                }
            }

            // The change import runs when importChange or syncStock is set. Checkpoints are loaded
            // just before it, because ImportChanges reads and saves them.
            if (!_PreprodMode && (importChange || syncStock))
            {
                LoadSyncInfos(ctx);

                ImportChanges(ctx);
            }

            Execute(ctx, "Synchronisation",
                args =>
                {
                    // The catalog is prepared first. It exports stock for its own variants and
                    // records them in StockDone, so the PrepareStock call that follows skips them.
                    if (syncCatalog)
                    {
                        PrepareCatalog(args);
                    }

                    if (syncStock)
                    {
                        PrepareStock(args);
                        PreparePromos(args);
                    }

                    if (syncClient)
                    {
                        PrepareClient(args);
                        PrepareBons(args);
                    }
                });
        }

        private delegate void ExecuteOnStreamDelegate(ExecuteOnStreamArgs args);

        /// <summary>
        /// State shared by every preparation step of one Execute run: the context, the single XML
        /// writer, the photos to upload, a lazily built classification tree, and the variant
        /// numbers whose stock has already been written.
        /// </summary>
        private class ExecuteOnStreamArgs
        {
            public ContexteMetier ctx;
            public XmlWriter xmlOutput;
            public PhotosManager photosManager;
            public ClassificationManager classificationManager;

            public HashSet<long> StockDone = new HashSet<long>();
        }

        /// <summary>
        /// Builds the incremental filter for one checkpoint. The database's current UTC time is
        /// read before the data query runs. Commit stores that time as LM, so rows changed while
        /// the export is running get a later timestamp and are picked up next time. Commit only
        /// changes memory. Execute saves the checkpoints after a successful upload.
        /// </summary>
        private class Syncer
        {
            private SyncInfo _SyncInfo;
            private string[] _SQLLastModifFields;
            private string _SQLLastModifBuiltField;
            private string _CurrentTime;

            public SyncInfo SyncInfo
            {
                get { return _SyncInfo; }
            }

            public Syncer(ContexteMetier ctx, SyncInfo syncInfo, params string[] SQLLastModifFields)
            {
                // The time comes from the database rather than the local clock, so it is on the
                // same clock as the t_lastmodif columns it will be compared with.
                foreach (var r in ctx.SqlQueryListString("SELECT (current_timestamp at time zone 'utc')::TEXT")) //on met la date de sync en UTC pour compatibilité avec TZ
                {
                    _CurrentTime = r;
                }
                _SyncInfo = syncInfo;
                _SQLLastModifFields = SQLLastModifFields;

                // A plain alias such as "m" becomes "m.t_lastmodif", while a qualified name is
                // used as given. ("m", "fc") gives "GREATEST(m.t_lastmodif,
                // fc.t_lastmodif)::TEXT". PostgreSQL's GREATEST ignores NULLs, so a missing LEFT
                // JOINed site row does not hide a change. At least one field is required.
                var sb = new StringBuilder();
                sb.Append("GREATEST(");
                foreach (var f in _SQLLastModifFields)
                {
                    if (!f.Contains("."))
                    {
                        sb.Append(f);
                        sb.Append(".t_lastmodif");
                    }
                    else
                    {
                        sb.Append(f);
                    }
                    sb.Append(", ");
                }

                sb.Remove(sb.Length - 2, 2);

                sb.Append(")::TEXT");

                _SQLLastModifBuiltField = sb.ToString();
            }

            /// <summary>
            /// Compares timestamp text with LM as text, for example "(GREATEST(...)::TEXT &gt;
            /// '2000-01-01 00:00:00')".
            /// </summary>
            public string GetSQLWhere()
            {
                return string.Format(
                    "({0} > '{1}')",
                    _SQLLastModifBuiltField,
                    _SyncInfo.LM);
            }

            public void Commit()
            {
                _SyncInfo.LM = _CurrentTime;
            }
        }

        /// <summary>
        /// Loads every classification once, ordered by level, so each parent exists before its
        /// children. A parent not yet loaded when its child is read is left out of the chain. The
        /// resulting InfoCategory objects are shared with InfoModele and PrepareClassification.
        /// </summary>
        private class ClassificationManager
        {
            Dictionary<string, InfoCategory> _Data = new Dictionary<string, InfoCategory>();
            public ClassificationManager(ContexteMetier ctx, long noSiSite)
            {
                ctx.SQLReader(string.Format(
                                                @"SELECT cl.no_classification, cl.no_classificationlien, cl.libelle, sicl.libelle AS s_libelle
                                                FROM classification AS cl 
                                                LEFT JOIN si_classification AS sicl ON (sicl.no_classification = cl.no_classification AND sicl.no_si_site = {0})
                                                ORDER BY t_niveau ASC", noSiSite),

                        r =>
                        {
                            var data = r.DataReader;
                            var parent = ExtDataReader.GetString(data, "no_classificationlien");
                            // The label prefers this site's override and falls back to the base
                            // label.
                            _Data[ExtDataReader.GetString(data, "no_classification")] = new InfoCategory("c", ExtDataReader.GetString(data, "no_classification"), ExtDataReader.GetFirstNonEmpty(data, "s_libelle", "libelle"), parent != null ? GetInfoCategory(parent) : null);
                        }
                );
            }

            public InfoCategory GetInfoCategory(string no)
            {
                if (_Data.ContainsKey(no))
                {
                    return _Data[no];
                }

                return null;
            }
        }

        /// <summary>
        /// Collects distinct photo numbers from the comma lists met while preparing the document.
        /// Execute later compares and uploads them.
        /// </summary>
        private class PhotosManager
        {
            private HashSet<UInt64> _Photos = new HashSet<UInt64>();

            public int NbPhotos
            {
                get { return _Photos.Count; }
            }

            public IEnumerable<UInt64> Photos
            {
                get { return _Photos; }
            }

            public void Add(string photos)
            {
                if (photos == null)
                    return;

                foreach (var p in photos.Split(','))
                {
                    UInt64 nPhoto = 0;
                    // Blank or non-numeric entries are skipped silently, and duplicates collapse
                    // in the set.
                    if (p.Trim() != "" && UInt64.TryParse(p.Trim(), out nPhoto))
                    {
                        _Photos.Add(nPhoto);
                    }
                }
            }
        }

        private delegate void CallStockImportDelegate(ExecuteOnStreamArgs args);

        /// <summary>
        /// Writes the warehouses of the stock stores that changed since the "warehouses"
        /// checkpoint, then advances that checkpoint.
        /// </summary>
        private void PrepareWarehouse(ExecuteOnStreamArgs args)
        {
            using (args.ctx.Logs.Do("Préparation des informations des entrepôts"))
            {
                var syncManager = new Syncer(args.ctx, GetSyncInfo("warehouses"), "m");
                var xmlOutput = args.xmlOutput;
                args.ctx.SQLReader(string.Format(
                    @"SELECT m.code_magasin AS m_code, m.nom AS m_nom,
                                m.adresse1 AS address1, m.adresse2 AS address2, m.code_postal AS postcode, m.ville AS city, p.pays AS country, 
                                m.tel1 AS phone, m.tel2 AS phone_mobile
                            FROM magasin AS m                                
                                LEFT JOIN pays AS p ON (p.no_pays = m.no_pays)
                            WHERE
                                {0} AND m.no_magasin IN ({1}) 
                            ORDER BY m.code_magasin",
                    syncManager.GetSQLWhere(),
                    Configuration.NosMagasinStock.GenerationIN()),
                    row =>
                    {
                        var data = row.DataReader;

                        xmlOutput.WriteStartElement("warehouse");
                        xmlOutput.WriteAttributeString("code", ExtDataReader.GetString(data, "m_code"));
                        xmlOutput.WriteElementString("name", ExtDataReader.GetString(data, "m_nom"));
                        xmlOutput.WriteElementString("address1", ExtDataReader.GetString(data, "address1"));
                        xmlOutput.WriteElementString("address2", ExtDataReader.GetString(data, "address2"));
                        xmlOutput.WriteElementString("postcode", ExtDataReader.GetString(data, "postcode"));
                        xmlOutput.WriteElementString("city", ExtDataReader.GetString(data, "city"));
                        xmlOutput.WriteElementString("country", ExtDataReader.GetString(data, "country"));
                        xmlOutput.WriteElementString("phone", ExtDataReader.GetString(data, "phone"));
                        xmlOutput.WriteElementString("phone_mobile", ExtDataReader.GetString(data, "phone_mobile"));

                        xmlOutput.WriteEndElement();
                    });
                syncManager.Commit();
            }
        }

        /// <summary>
        /// Writes stock and prices for variants. Without an explicit list, the variants are those
        /// whose article rows changed since the "stocks" checkpoint, and the checkpoint is
        /// advanced. With a list from PrepareCatalog, no checkpoint is touched. Variants already in
        /// StockDone are skipped, and every variant handled here is added to it.
        /// </summary>
        private void PrepareStock(ExecuteOnStreamArgs args, IEnumerable<long> critmods = null)
        {
            // Warehouses are always prepared first, so stock lines can refer to warehouse codes
            // the shop already knows.
            PrepareWarehouse(args);

            using (args.ctx.Logs.Do("Préparation des informations de stock"))
            {
                var xmlOutput = args.xmlOutput;

                Syncer syncManager = null;
                var toDo = new HashSet<long>();

                if (critmods == null)
                {
                    syncManager = new Syncer(args.ctx, GetSyncInfo("stocks"), "article");

                    foreach (var a in args.ctx.SqlQueryListInt64(string.Format("SELECT no_critmod FROM article WHERE {0}", syncManager.GetSQLWhere())))
                    {
                        toDo.Add(a);
                    }
                }
                else
                {
                    foreach (var c in critmods)
                    {
                        toDo.Add(c);
                    }
                }

                var queue = new Queue<long>(toDo);

                // Prices are divided by one plus the tax rate, so the rates must be loaded before
                // any row is read.
                LoadTauxTVA(args.ctx);

                var nb = 0;
                var nbTotal = queue.Count;

                while (queue.Count > 0)
                {
                    // nbTotal is positive here, because the loop runs only when the queue started
                    // non-empty.
                    args.ctx.Logs.DoStep("{0}/{1} ({2}%)", nb, nbTotal, nb * 100 / nbTotal);

                    var ids = new List<long>();
                    // Variants already written in this run are dropped from the batch, so they are
                    // neither queried nor counted.
                    while (ids.Count < QueueIterationCount && queue.Count > 0)
                    {
                        var id = queue.Dequeue();
                        if (!args.StockDone.Contains(id))
                        {
                            ids.Add(id);
                        }
                    }

                    if (ids.Count > 0)
                    {
                        InfoStock currentStock = null;
                        // Rows are ordered by variant, size and store. The reader can then collect
                        // consecutive rows into one InfoStock and flush it when the variant or
                        // size changes. The quantity is stock minus reserved, and only
                        // non-quarantined rows with a real size label are included.
                        args.ctx.SQLReader(string.Format(
                                    @"SELECT 
                                article.no_critmod, 
                                article.no_libtaille,
                                (SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON(ic.no_code = icc.no_code) WHERE icc.no_critmod = article.no_critmod AND icc.no_libtaille = article.no_libtaille AND ic.type = 0) AS ref,
                                (SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON(ic.no_code = icc.no_code) WHERE icc.no_critmod = article.no_critmod AND icc.no_libtaille = article.no_libtaille AND ic.type = 1) AS ean13,
                                m.code_magasin, 
                                article.stock - article.qrev AS qte,
                                article.pva, article.pa, mo.no_groupe_taxe AS mo_taxes,
                                sic.flags AS flags
                            FROM article AS article
                                LEFT JOIN magasin AS m ON (m.no_magasin = article.no_magasin)
                                LEFT JOIN libtaille AS lt ON (lt.no_libtaille = article.no_libtaille)
                                LEFT JOIN critmod AS c ON (c.no_critmod = article.no_critmod)
                                LEFT JOIN si_critmod AS sic ON (sic.no_critmod = c.no_critmod AND sic.no_si_site = {2})
                                LEFT JOIN modele AS mo ON (mo.no_modele = c.no_modele)
                            WHERE 
                                article.no_magasin IN ({1}) AND
                                article.quarantaine = 0 AND m.quarantaine = 0 AND lt.quarantaine = 0 AND lt.libelle <> '.' AND lt.libelle <> '' AND 
                                article.no_critmod IN ({0})
                            ORDER BY article.no_critmod, article.no_libtaille, article.no_magasin",
                                    ids.GenerationIN(),
                                    Configuration.NosMagasinStock.GenerationIN(),
                                    Configuration.NoSite),
                                row =>
                                {
                                    var data = row.DataReader;

                                    // Key change: the previous stock line is rendered and a new
                                    // one starts from this row.
                                    if (currentStock == null || currentStock.NoCritmod != ExtDataReader.GetString(data, "no_critmod") || currentStock.NoLibTaille != ExtDataReader.GetString(data, "no_libtaille"))
                                    {
                                        if (currentStock != null)
                                        {
                                            currentStock.Render(this, xmlOutput);
                                        }

                                        currentStock = new InfoStock(data);
                                    }

                                    currentStock.Add(this, data);
                                });

                        // The last group has no following row to trigger a flush, so it is
                        // rendered here.
                        if (currentStock != null)
                        {
                            currentStock.Render(this, xmlOutput);
                        }

                        nb += ids.Count;
                    }
                }

                if (nb > 0)
                {
                    args.ctx.Logs.Info("Stocks de {0} déclinaisons préparés", nb);
                }

                if (syncManager != null)
                {
                    syncManager.Commit();
                }

                // Variants skipped as already done are added again, which leaves the set
                // unchanged.
                foreach (var t in toDo)
                {
                    args.StockDone.Add(t);
                }
            }
        }

        /// <summary>
        /// Stock of one variant in one store. When bit 1 of the site flags is set, the quantity is
        /// replaced by 999.
        /// </summary>
        private class InfoStockWarehouse
        {
            public int Code;
            public int Stock;

            public InfoStockWarehouse(IDataReader data)
            {
                Code = ExtDataReader.GetInt32(data, "code_magasin");
                //si le code est ramasse magasin : on envoit du 999 en stock
                Stock = ((ExtDataReader.GetInt32(data, "flags") & 1) == 1) ? 999 : ExtDataReader.GetInt32(data, "qte");
            }

            public void Render(XmlWriter xmlOutput)
            {
                xmlOutput.WriteStartElement("warehouse");
                xmlOutput.WriteAttributeString("code", Code.ToString());
                xmlOutput.WriteValue(Stock);
                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// Stock line for one variant and size, gathering one entry per store. Prices are taken
        /// only from the reference store's row.
        /// </summary>
        private class InfoStock
        {
            public string NoLibTaille;
            public string NoCritmod;

            public string Reference;
            public string Ean;

            public decimal PA;
            public decimal PVA;

            public List<InfoStockWarehouse> Stocks = new List<InfoStockWarehouse>();

            public InfoStock(IDataReader data)
            {
                NoCritmod = ExtDataReader.GetString(data, "no_critmod");
                NoLibTaille = ExtDataReader.GetString(data, "no_libtaille");

                Reference = ExtDataReader.GetString(data, "ref");
                Ean = ExtDataReader.GetString(data, "ean13");
            }

            public void Add(LinkApi lnkApi, IDataReader data)
            {
                var warehouse = new InfoStockWarehouse(data);

                if (warehouse.Code == lnkApi.Configuration.CodeMagasinRef)
                {
                    PA = ExtDataReader.GetDecimal(data, "pa");
                    // The price is net of tax, so 120 at a rate of 0.2 becomes 100.
                    PVA = ExtDataReader.GetDecimal(data, "pva") / (1 + lnkApi.GetTauxTVA(ExtDataReader.GetString(data, "mo_taxes")));
                }

                Stocks.Add(warehouse);
            }

            public void Render(LinkApi lnkApi, XmlWriter xmlOutput)
            {
                xmlOutput.WriteStartElement("stock");
                xmlOutput.WriteAttributeString("sku", Reference);

                if (Ean != null && Ean != "")
                {
                    xmlOutput.WriteAttributeString("ean", Ean);
                }

                // Purchase price requires the PAHT option, and sale price requires DontManagePrice
                // to be absent. Each is sent only when positive. The NoStockSync option omits the
                // warehouse quantities but still sends the prices.
                if ((lnkApi.Configuration._SpecificConfig.Options & PrestaShopSyncOptions.PAHT) == PrestaShopSyncOptions.PAHT && PA > 0)
                {
                    xmlOutput.WriteElementString("wp", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}", PA));
                }

                if ((lnkApi.Configuration._SpecificConfig.Options & PrestaShopSyncOptions.DontManagePrice) != PrestaShopSyncOptions.DontManagePrice && PVA > 0)
                {
                    xmlOutput.WriteElementString("sp", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F5}", PVA));
                }

                if ((lnkApi.Configuration._SpecificConfig.Options & PrestaShopSyncOptions.NoStockSync) == 0)
                {
                    foreach (var s in Stocks)
                    {
                        s.Render(xmlOutput);
                    }
                }

                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// One discounted variant within a promotion stage. Rabais is the tax-excluded price
        /// reduction. Pourcentage is that stage's percentage, recomputed from the prices when it
        /// disagrees with them, and then scaled to percent.
        /// </summary>
        private class InfoPromoArticle
        {
            public string Reference;
            public string Ean;
            public decimal Rabais;
            public decimal Pourcentage;

            public InfoPromoArticle(ContexteMetier ctx, LinkApi lnkApi, IDataReader data, int demarque)
            {
                var pva = ExtDataReader.GetDecimal(data, "pva");
                Reference = ExtDataReader.GetString(data, "ref");
                Ean = ExtDataReader.GetString(data, "ean13");
                // Worked example: pva 50 and stage price 35 at a rate of 0.2 give (50 − 35) / 1.2
                // = 12.5, sent as "12.5000".
                Rabais = (pva - ExtDataReader.GetDecimal(data, "pvs" + demarque)) / (1 + lnkApi.GetTauxTVA(ExtDataReader.GetString(data, "mo_taxes")));
                Pourcentage = ExtDataReader.GetDecimal(data, "p" + demarque);

                // Pourcentage passé à 0 et prix PVS et PVA -> on calcule le pourcentage
                if (pva != 0 && System.Math.Round((1 - Pourcentage) * pva, 2) != System.Math.Round(ExtDataReader.GetDecimal(data, "pvs" + demarque), 2))
                {
                    // With pva 50, stage price 35 and a stored percentage of 0, the check gives 50
                    // ≠ 35, so the percentage becomes 15 / 50 = 0.3 and is sent as "30.0000". A
                    // zero pva keeps the stored value.
                    Pourcentage = ( pva - ExtDataReader.GetDecimal(data, "pvs" + demarque) ) / pva;
                }
                Pourcentage *= 100;
            }

            public void Render(XmlWriter xmlOutput)
            {
                xmlOutput.WriteStartElement("discount");
                xmlOutput.WriteAttributeString("sku", Reference);

                if (Ean != null && Ean != "")
                {
                    xmlOutput.WriteAttributeString("ean", Ean);
                }

                xmlOutput.WriteAttributeString("amount", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F4}", Rabais));
                xmlOutput.WriteAttributeString("perc", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F4}", Pourcentage));
                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// One stage of a sale or promotion for one store, with its validity window. Solde is true
        /// when the header is not flagged as a promotion. Stages are numbered 1 to 6, and date7
        /// holds the overall end date.
        /// </summary>
        private class InfoPromo
        {
            public string Libelle;
            public DateTime From;
            public DateTime To;
            public bool Solde;
            public int Demarque;
            public List<InfoPromoArticle> Articles = new List<InfoPromoArticle>();

            public InfoPromo(ContexteMetier ctx, LinkApi lnkApi, IDataReader data, int demarque)
            {
                Demarque = demarque;

                Libelle = ExtDataReader.GetString(data, "libelle");
                Solde = !ExtDataReader.GetBoolean(data, "promotion");
                From = ExtDataReader.GetDateTime(data, "date" + demarque);
                var to = ExtDataReader.GetOptDateTime(data, "date" + (demarque + 1));

                // Les dates de fin de solde/promo sont les dates de début - 1 sec. Il n'y pas de 2ème démarque -> on prend la date_fin.   Sinon on prend la date de début du premier élement du démarque 2
                if (to == null || to.Value.Year < 2000 || demarque == 6)
                {
                    // When there is no later stage, that stage's date is before 2000, or this is
                    // stage 6, the window ends at 23:59:59 on the end date. The end date is moved
                    // to the next day and one second is taken off.
                    to = ExtDataReader.GetDateTime(data, "date7");
                    To = to.Value.AddDays(1).AddSeconds(-1);    //fin de soldes est donc le lendemain, avec le délais de -1sec à partir de 23h59:59 !
                }
                else
                {
                    // Otherwise the stage ends one second before the next stage starts. If stage 2
                    // starts at midnight on a day D, stage 1 ends at 23:59:59 on D−1, and for a
                    // sale it moves to 07:59:59 on D.
                    To = to.Value.AddSeconds(-1);   //on enlève une seconde aux dates de fin
                    if (Solde)  // SOLDES            //on rajoute 8h car la date de fin est calculée à partir de 16H la veille, on doit la descendre au jour J [et non J-1] à 8h du matin
                        To = To.AddHours(8);        //le serveur Prestashop doit être paramètrer avec le fuseau UTC + 0 !
                }

                if (Solde)  // SOLDES
                    From = From.AddHours(8);        //on rajoute 8h car la date de début est calculée à partir de 16H la veille, on doit la descendre au jour J [et non J-1] à 8h du matin
                                                    //le serveur Prestashop doit être paramètrer avec le fuseau UTC + 0 !
            }

            public void Add(ContexteMetier ctx, LinkApi lnkApi, IDataReader data)
            {
                Articles.Add(new InfoPromoArticle(ctx, lnkApi, data, Demarque));
            }

            public void Render(XmlWriter xmlOutput)
            {
                xmlOutput.WriteStartElement("discounts");
                xmlOutput.WriteAttributeString("from", StringSQL.FormatSQLDateTime(From));
                xmlOutput.WriteAttributeString("to", StringSQL.FormatSQLDateTime(To));
                xmlOutput.WriteAttributeString("solde", Solde ? "1" : "0");
                xmlOutput.WriteAttributeString("name", Libelle);

                foreach (var a in Articles)
                {
                    a.Render(xmlOutput);
                }

                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// Discount plan for one product group: all its sku and ean codes, plus its promotion
        /// stages keyed "store promotion/stage". A product may carry no stage at all, and is then
        /// rendered as an empty plan.
        /// </summary>
        private class InfoPromoProduct
        {
            public Dictionary<string, InfoPromo> Promotions = new Dictionary<string, InfoPromo>();
            public HashSet<string> Ref = new HashSet<string>();
            public HashSet<string> Ean = new HashSet<string>();

            public InfoPromoProduct(ContexteMetier ctx, LinkApi lnkApi, IDataReader data)
            {
                var no = ExtDataReader.GetString(data, "ref");
                if (no != null)
                {
                    foreach (var e in no.Split(','))
                    {
                        Ref.Add(e);
                    };
                }
                no = ExtDataReader.GetString(data, "ean13");
                if (no != null)
                {
                    foreach (var e in no.Split(','))
                    {
                        Ean.Add(e);
                    };
                }
            }

            public void Add(ContexteMetier ctx, LinkApi lnkApi, IDataReader data)
            {
                var no = ExtDataReader.GetString(data, "ref");
                if (no != null)
                {
                    foreach (var e in no.Split(','))
                    {
                        Ref.Add(e);
                    };
                }
                no = ExtDataReader.GetString(data, "ean13");
                if (no != null)
                {
                    foreach (var e in no.Split(','))
                    {
                        Ean.Add(e);
                    };
                }

                // A row adds itself to every stage from 1 to the header's stage count. Each stage
                // is created from the first row that reaches it.
                for (int i = 1; i <= ExtDataReader.GetInt32(data, "ndemarque"); i++)
                {
                    var key = new StringBuilder()
                        .Append(ExtDataReader.GetString(data, "no_soldemagasin"))
                        .Append("/")
                        .Append(i)
                        .ToString();

                    if (!Promotions.ContainsKey(key))
                    {
                        Promotions.Add(key, new InfoPromo(ctx, lnkApi, data, i));
                    }

                    Promotions[key].Add(ctx, lnkApi, data);
                }
            }

            public void Render(XmlWriter xmlOutput)
            {
                xmlOutput.WriteStartElement("productdiscountplan");
                xmlOutput.WriteAttributeString("skus", string.Join(",", Ref));
                if (Ean.Count > 0)
                {
                    xmlOutput.WriteAttributeString("eans", string.Join(",", Ean));
                }

                foreach (var p in Promotions.Values)
                {
                    p.Render(xmlOutput);
                }

                xmlOutput.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes discount plans for product groups. Without an explicit list, the groups are
        /// models with a promotion row, store promotion or header changed since the "promos"
        /// checkpoint. Plans are grouped by the same key as the catalog products, so each plan
        /// matches one product element.
        /// </summary>
        private void PreparePromos(ExecuteOnStreamArgs args, IEnumerable<string> modeles = null)
        {
            using (args.ctx.Logs.Do("Préparation des informations de promotions"))
            {
                var xmlOutput = args.xmlOutput;

                Syncer syncManager = null;

                // The key matches PrepareCatalog's. With level numbers in _ModeleDefinition, it
                // becomes "model-level…", for example CONCAT(c.no_modele::VARCHAR, '-',
                // c.no_niveau2::VARCHAR) giving "123-45".
                var sqlFieldSelect = "c.no_modele";
                if (Configuration._SpecificConfig._ModeleDefinition != null && Configuration._SpecificConfig._ModeleDefinition.Length > 0)
                {
                    sqlFieldSelect = "CONCAT(" + sqlFieldSelect + "::VARCHAR";
                    foreach (var aff in Configuration._SpecificConfig._ModeleDefinition)
                    {
                        sqlFieldSelect += ", '-', c.no_niveau" + aff + "::VARCHAR";
                    }
                    sqlFieldSelect += ")";
                }

                var toDo = new HashSet<string>();

                if (modeles == null)
                {
                    syncManager = new Syncer(args.ctx, GetSyncInfo("promos"), "sp", "sm", "se");

                    foreach (var m in args.ctx.SqlQueryListString(string.Format(
                        @"SELECT DISTINCT c.no_modele
                            FROM soldeprix AS sp
                                LEFT JOIN article AS a ON (a.no_article = sp.no_article)
                                LEFT JOIN critmod AS c ON (c.no_critmod = a.no_critmod)
                                LEFT JOIN soldemagasin AS sm ON (sm.no_soldemagasin = sp.no_soldemagasin)
                                LEFT JOIN soldeentete AS se ON (se.no_soldeentete = sm.no_soldeentete)                            
                            WHERE {0}",
                    syncManager.GetSQLWhere())))
                    {
                        toDo.Add(m);
                    }
                }
                else
                {
                    toDo = new HashSet<string>(modeles);
                }

                var queue = new Queue<string>(toDo);

                var nb = 0;
                var nbTotal = queue.Count;

                while (queue.Count > 0)
                {
                    args.ctx.Logs.DoStep("{0}/{1} ({2}%)", nb, nbTotal, nb * 100 / nbTotal);

                    var ids = new List<string>();
                    while (ids.Count < QueueIterationCount && queue.Count > 0)
                    {
                        ids.Add(queue.Dequeue());
                    }

                    if (ids.Count > 0)
                    {
                        var discounts = new Dictionary<string, InfoPromoProduct>();
                        // First pass: every published article of the batch creates or extends its
                        // plan's codes. Groups with no active promotion are therefore still sent,
                        // as empty plans.
                        args.ctx.SQLReader(string.Format(
                            @"SELECT {3} AS no,
                                (SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON(ic.no_code = icc.no_code) WHERE icc.no_critmod = art.no_critmod AND icc.no_libtaille = art.no_libtaille AND ic.type = 0) AS ref,
                                (SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON (ic.no_code = icc.no_code) WHERE icc.no_critmod = art.no_critmod AND icc.no_libtaille = art.no_libtaille AND ic.type = 1) AS ean13
                            FROM article AS art
                                LEFT JOIN critmod AS c ON (c.no_critmod = art.no_critmod)
                                LEFT JOIN modele AS mo ON (mo.no_modele = c.no_modele)
                            WHERE                                 
                                c.no_modele IN ({0}) AND art.no_article IN ({2})
                            ORDER BY art.no_critmod, art.no_article",
                            ids.GenerationIN(),
                            Configuration.NoMagasinRef,
                            GetSQLPublishedProducts("article.no_article"),
                            sqlFieldSelect),
                            row =>
                            {
                                var data = row.DataReader;
                                var key = ExtDataReader.GetString(data, "no");
                                var promo = new InfoPromoProduct(args.ctx, this, data);
                                if (discounts.ContainsKey(key))
                                {
                                    discounts[key].Ref.UnionWith(promo.Ref);
                                    discounts[key].Ean.UnionWith(promo.Ean);
                                }
                                else
                                {
                                    discounts[key] = promo;
                                }
                            });

                        // Second pass: the internet promotions without a code and not quarantined,
                        // for the reference store, add their stages to the matching plans.
                        args.ctx.SQLReader(string.Format(
                                                @"SELECT {3} AS no,
                                sm.no_soldemagasin, 
                                art.no_critmod,
                                c.no_modele,
                                sp.no_article, 
                                (SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON(ic.no_code = icc.no_code) WHERE icc.no_critmod = art.no_critmod AND icc.no_libtaille = art.no_libtaille AND ic.type = 0) AS ref,
                                (SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON (ic.no_code = icc.no_code) WHERE icc.no_critmod = art.no_critmod AND icc.no_libtaille = art.no_libtaille AND ic.type = 1) AS ean13,
                                mo.no_groupe_taxe AS mo_taxes,
                                sm.date1, sm.date2, sm.date3, sm.date4, sm.date5, sm.date6, sm.date_fin AS date7, 
                                art.pva, sp.p1, sp.p2, sp.p3, sp.p4, sp.p5, sp.p6, sp.pvs1 AS pvs1, sp.pvs2 AS pvs2, sp.pvs3 AS pvs3, sp.pvs4 AS pvs4, sp.pvs5 AS pvs5, sp.pvs6 AS pvs6,
                                
                                se.promotion, se.ndemarque,
                                se.libelle
                            FROM soldeprix AS sp
                                LEFT JOIN article AS art ON (art.no_article = sp.no_article)
                                LEFT JOIN soldemagasin AS sm ON (sm.no_soldemagasin = sp.no_soldemagasin)
                                LEFT JOIN soldeentete AS se ON (se.no_soldeentete = sm.no_soldeentete)                             
                                LEFT JOIN critmod AS c ON (c.no_critmod = art.no_critmod)
                                LEFT JOIN modele AS mo ON (mo.no_modele = c.no_modele)
                            WHERE 
                                (se.internet AND se.code = '' AND se.quarantaine = 0 AND sm.quarantaine = 0 AND sp.quarantaine = 0) AND 
                                c.no_modele IN ({0}) AND sm.no_magasin = {1} AND sp.no_article IN ({2})
                            ORDER BY sm.no_soldemagasin, art.no_critmod, sp.no_article",
                                                ids.GenerationIN(),
                                                Configuration.NoMagasinRef,
                                                GetSQLPublishedProducts("article.no_article"),
                                                sqlFieldSelect),
                                            row =>
                                            {
                                                var data = row.DataReader;
                                                var key = ExtDataReader.GetString(data, "no");
                                                if (!discounts.ContainsKey(key))
                                                {
                                                    discounts.Add(key, new InfoPromoProduct(args.ctx, this, data));
                                                }

                                                discounts[key].Add(args.ctx, this, data);
                                            });

                        foreach (var d in discounts.Values)
                        {
                            d.Render(xmlOutput);
                        }

                        nb += ids.Count;
                    }
                }

                if (nb > 0)
                {
                    args.ctx.Logs.Info("{0} prix promotionnels préparés", nb);
                }

                if (syncManager != null)
                {
                    syncManager.Commit();
                }
            }
        }

        /// <summary>
        /// Loads, once per instance, the highest current rate of each tax group, counting only
        /// first-order, non-quarantined taxes of the reference country. Rates changed after this
        /// first load are not seen by this instance.
        /// </summary>
        private void LoadTauxTVA(ContexteMetier ctx)
        {
            if (_TauxTaxes == null)
            {
                _TauxTaxes = new Dictionary<string, decimal>();

                ctx.SQLReader(string.Format(
                    @"SELECT t.no_groupe_taxe AS id, MAX(tt.taux) AS tx FROM tauxtaxe AS tt LEFT JOIN taxe AS t ON (t.no_taxe = tt.no_taxe) WHERE tt.quarantaine = 0 AND NOW() >= tt.date_debut AND NOW() < tt.date_fin AND t.no_pays = {0} AND t.ordre = 1 AND t.quarantaine = 0 GROUP BY t.no_groupe_taxe",
                    Configuration.NoPaysMagRef),
                    row =>
                    {
                        _TauxTaxes.Add(ExtDataReader.GetString(row.DataReader, "id"), ExtDataReader.GetDecimal(row.DataReader, "tx"));
                    });
            }
        }

        /// <summary>
        /// Returns 0 for an unknown tax group, so prices then go through undivided. It throws if
        /// LoadTauxTVA has not run.
        /// </summary>
        private decimal GetTauxTVA(string noGroupTaxes)
        {
            if (_TauxTaxes == null)
                throw new Exception("les taxes n'ont pas été préchargées");

            if (_TauxTaxes.ContainsKey(noGroupTaxes))
                return _TauxTaxes[noGroupTaxes];

            return 0;
        }

        /// <summary>
        /// Builds "SELECT e.no_{elt} FROM {elt} AS e [LEFT JOIN si_{elt} AS se ...] WHERE
        /// &lt;timestamp&gt;::TEXT &gt; 'LM'" and substitutes it for {0} in modeleQuery. The
        /// returned model numbers are added to productsList. For "niveau1", this selects the models
        /// of variants whose level-1 value or its site override changed since the checkpoint.
        /// </summary>
        private void PrepareCatalogAddProductIf(ContexteMetier ctx, HashSet<long> productsList, SyncInfo syncInfo, string modeleQuery, string elt, bool si = true, string lastmodifField = "t_lastmodif", string si_lastmodifField = "t_lastmodif")
        {
            var lastmodif = new StringBuilder();
            lastmodif.Append("SELECT e.no_");
            lastmodif.Append(elt);
            lastmodif.Append(" FROM ");
            lastmodif.Append(elt);
            lastmodif.Append(" AS e ");

            if (si)
            {
                lastmodif.AppendFormat(@" LEFT JOIN si_{0} AS se ON (se.no_{0} = e.no_{0} AND se.no_si_site = {1})", elt, Configuration.NoSite);
            }

            lastmodif.Append(" WHERE ");

            // correctif problème de fuseau horaire, serveur SQL en UTC -1 pour France donc on silencie la colonne UTC
            if (lastmodifField == "t_lastmaj") {
                // Converts t_lastmaj from the server's time zone to UTC text, so it compares on
                // the same basis as the UTC checkpoint written by Syncer.
                lastmodifField = @"t_lastmaj at time zone current_setting('TIMEZONE') at time zone 'utc'";
            };

            lastmodif.AppendFormat(
                "{0} > '{1}'",
                string.Format(si ? "GREATEST(e.{0}, se.{1})::TEXT" : "e.{0}::TEXT", lastmodifField, si_lastmodifField),
                syncInfo.LM);

            foreach (var id in ctx.SqlQueryListInt64(string.Format(modeleQuery, lastmodif)))
            {
                productsList.Add(id);
            }
        }

        /// <summary>
        /// On publie les articles/modèle en fonction d'un code critère, d'une saison, d'une collection, ...
        /// </summary>
        private void PrepareCatalog(ExecuteOnStreamArgs args, IEnumerable<long> products = null)
        {
            var modeles = new HashSet<string>();
            var manufacturers = new HashSet<string>();
            var classifications = new HashSet<string>();
            var categories1 = new HashSet<string>();
            var categories2 = new HashSet<string>();
            var categories3 = new HashSet<string>();
            var categories4 = new HashSet<string>();
            var collections = new HashSet<string>();
            var saisons = new HashSet<string>();

            using (args.ctx.Logs.Do("Préparation des informations des produits"))
            {
                args.ctx.Logs.DoStep("calcul travail à faire");
                var xmlOutput = args.xmlOutput;

                Syncer syncManager = null;
                var toDo = new HashSet<long>();

                if (products == null)
                {
                    // Every PrepareCatalogAddProductIf call below reads this Syncer's checkpoint,
                    // so the size labels, levels, variants, articles, collections and models are
                    // all compared with the same LM.
                    syncManager = new Syncer(args.ctx, GetSyncInfo("produits"), "mo");

                    //prends les articles avec un code libéllé taille particulier, pour prendre aussi en compte la ligne d'info concernant le code
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo,
                        @"SELECT c.no_modele FROM critcode AS cc LEFT JOIN critmod AS c ON (c.no_critmod = cc.no_critmod) WHERE cc.no_libtaille IN ({0})",
                        "libtaille", si: false);
                    // Default arguments compare GREATEST(e.t_lastmodif, se.t_lastmodif). The
                    // variant source uses t_lastmaj, articles use their insert time without a site
                    // row, and collections have no site row either.
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo, @"SELECT c.no_modele FROM critmod AS c WHERE c.no_niveau1 IN ({0})", "niveau1");
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo, @"SELECT c.no_modele FROM critmod AS c WHERE c.no_niveau2 IN ({0})", "niveau2");
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo, @"SELECT c.no_modele FROM critmod AS c WHERE c.no_niveau3 IN ({0})", "niveau3");
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo, @"SELECT c.no_modele FROM critmod AS c WHERE c.no_niveau4 IN ({0})", "niveau4");
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo, @"SELECT c.no_modele FROM critmod AS c WHERE c.no_critmod IN ({0})", "critmod", true, "t_lastmaj", "t_lastmodif");
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo, @"SELECT c.no_modele FROM article AS a LEFT JOIN critmod AS c ON (c.no_critmod = a.no_critmod) WHERE a.no_article IN ({0})", "article", false, "t_dateinsert", "t_lastmodif");
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo, @"SELECT c.no_modele FROM critmod AS c WHERE c.no_collection IN ({0})", "collection", false);
                    PrepareCatalogAddProductIf(args.ctx, toDo, syncManager.SyncInfo, "{0}", "modele");

                    // A change to any photo, photo list entry or photo sequence republishes the
                    // models whose variants use that sequence.
                    foreach (var id in args.ctx.SqlQueryListInt64(string.Format(
                            @"SELECT c.no_modele FROM critmod AS c WHERE c.no_sequencephoto IN (
                                                SELECT s.no_sequencephoto
                                                FROM photo AS p
                                                LEFT JOIN listesequencephoto AS lsp ON(lsp.no_photo = p.no_photo) 
                                                LEFT JOIN sequencephoto AS s ON(s.no_sequencephoto = lsp.no_sequencephoto) 
                                                WHERE {0} > '{1}'
                                            )",
                            "GREATEST(s.t_lastmodif, lsp.t_lastmodif, p.t_lastmodif)::TEXT",
                            syncManager.SyncInfo.LM)))
                    {
                        toDo.Add(id);
                    }
                }
                else
                {
                    foreach (var p in products)
                    {
                        toDo.Add(p);
                    }
                }

                var queue = new Queue<long>(toDo);
                var critmodsToDo = new HashSet<long>();

                LoadTauxTVA(args.ctx);

                // The classification tree is built once per run and reused by
                // PrepareClassification.
                if (args.classificationManager == null)
                {
                    args.classificationManager = new ClassificationManager(args.ctx, Configuration.NoSite);
                }

                var nb = 0;
                var nbTotal = queue.Count;

                // Same key as in PreparePromos, but with the alias crit. The row's "no" column
                // decides when one product group ends and the next begins.
                var sqlFieldSelect = "mo.no_modele";
                if (Configuration._SpecificConfig._ModeleDefinition != null && Configuration._SpecificConfig._ModeleDefinition.Length > 0)
                {
                    sqlFieldSelect = "CONCAT(" + sqlFieldSelect + "::VARCHAR";
                    foreach (var aff in Configuration._SpecificConfig._ModeleDefinition)
                    {
                        sqlFieldSelect += ", '-', crit.no_niveau" + aff + "::VARCHAR";
                    }
                    sqlFieldSelect += ")";
                }
                // libelle taille (critères libsup) -> critmod (article ligne qui contient le no_critmod) -> modele -> niveau1..4 -> (configurable)critmod (article ligne numero "-1")

                while (queue.Count > 0)
                {
                    args.ctx.Logs.DoStep("{0}/{1} ({2}%)", nb, nbTotal, nb * 100 / nbTotal);

                    var ids = new List<long>();

                    while (ids.Count < QueueIterationCount && queue.Count > 0)
                    {
                        ids.Add(queue.Dequeue());
                    }

                    if (ids.Count > 0)
                    {
                        InfoModele currentModele = null;
                        // One row per article of the reference store, ordered by model, variant
                        // and size order. The rows of a product group therefore arrive together,
                        // with sizes in display order. published tells whether the article is in
                        // the published subquery.
                        args.ctx.SQLReader(string.Format(
                                    @"SELECT 
                                            {4} AS no, 
                                            crit.no_critmod, art.no_article,
                                            (art.no_article IN ({2})) AS published,

                                            (SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON(ic.no_code = icc.no_code) WHERE icc.no_critmod = art.no_critmod AND icc.no_libtaille = art.no_libtaille AND ic.type = 0) AS ref,
                                            (SELECT STRING_AGG(TRIM(ic.code), ',') FROM critcode AS icc LEFT JOIN code AS ic ON (ic.no_code = icc.no_code) WHERE icc.no_critmod = art.no_critmod AND icc.no_libtaille = art.no_libtaille AND ic.type = 1) AS ean13,
                                
                                            lt.libelle AS lt_libelle, lt.ordre AS lt_ordre, mo.poids AS mo_poids, mo.volume AS mo_volume, mo.ecotaxeht AS mo_ecotaxeht, simo.description AS simo_description,
                                            grtaille.libelle AS grtaille_libelle,
                                            simo.summary AS simo_summary,
                                            mo.no_groupe_taxe AS mo_taxes, mo.flag AS mo_flag,
                                            mo.no_modele AS mo_no_modele,
                                            mo.zonage AS mo_zonage,
                                            crit.zonage AS crit_zonage,
                                            COALESCE(sicrit.new_until, crit.premiere_date_liv) AS date_publish,
                                            sicrit.date_first_publish AS date_first_publish,
                                            mo.code_modele AS mo_code_modele, simo.libelle AS simo_libelle, mo.libelle AS mo_libelle, 
                                            ma.no_marque AS ma_no_marque, ma.nom AS ma_nom, sima.libelle as sima_libelle,
                                            mo.no_classification AS mo_no_classification,
                                            cat1.no_categorie1 AS cat1_no_categorie1, cat1.libelle AS cat1_libelle, sicat1.libelle AS sicat1_libelle, 
                                            cat2.no_categorie2 AS cat2_no_categorie2, cat2.libelle AS cat2_libelle, sicat2.libelle AS sicat2_libelle, 
                                            cat3.no_categorie3 AS cat3_no_categorie3, cat3.libelle AS cat3_libelle, sicat3.libelle AS sicat3_libelle, 
                                            cat4.no_categorie4 AS cat4_no_categorie4, cat4.libelle AS cat4_libelle, sicat4.libelle AS sicat4_libelle,

                                            niv1.no_niveau1 AS niv1_no_niveau1, niv1.libelle AS niv1_libelle, siniv1.libelle AS siniv1_libelle, siniv1.generic_name AS siniv1_generic_name, siniv1.code_couleur AS siniv1_code_couleur,
                                            niv2.no_niveau2 AS niv2_no_niveau2, niv2.libelle AS niv2_libelle, siniv2.libelle AS siniv2_libelle, siniv2.generic_name AS siniv2_generic_name, siniv2.code_couleur AS siniv2_code_couleur,
                                            niv3.no_niveau3 AS niv3_no_niveau3, niv3.libelle AS niv3_libelle, siniv3.libelle AS siniv3_libelle, siniv3.generic_name AS siniv3_generic_name, siniv3.code_couleur AS siniv3_code_couleur,
                                            niv4.no_niveau4 AS niv4_no_niveau4, niv4.libelle AS niv4_libelle, siniv4.libelle AS siniv4_libelle, siniv4.generic_name AS siniv4_generic_name, siniv4.code_couleur AS siniv4_code_couleur,
                                            col.no_collection AS col_no_collection, col.libelle AS col_libelle,
                                            saison.no_saison AS saison_no_saison, saison.libelle AS saison_libelle,

                                            art.pva AS art_pva, art.pa AS art_paht,
                                            (SELECT STRING_AGG(CONCAT(th.no_theme::TEXT, ';', th.quarantaine::TEXT, ';', REPLACE(th.libelle, ';', ',') , ';', REPLACE(sith.libelle, ';', ','), ';', gt.no_groupetheme::TEXT, ';', gt.quarantaine::TEXT, ';', REPLACE(gt.libelle, ';', ',')), '¤') 
                                                FROM thememodele AS tm 
                                                LEFT JOIN theme As th ON (th.no_theme = tm.no_theme)
                                                LEFT JOIN si_theme As sith ON (sith.no_theme = th.no_theme AND sith.no_si_site = {0})
                                                LEFT JOIN groupetheme As gt ON (gt.no_groupetheme = th.no_groupetheme)
                                                WHERE tm.no_modele = mo.no_modele) AS themes,

                                            (SELECT STRING_AGG(lsp.no_photo::VARCHAR, ',' ORDER BY lsp.index) FROM listesequencephoto AS lsp WHERE lsp.no_sequencephoto = crit.no_sequencephoto) AS photos

                                        FROM article AS art
                                            LEFT JOIN libtaille AS lt ON (lt.no_libtaille = art.no_libtaille)
                                            LEFT JOIN grille_taille AS grtaille ON (grtaille.no_grille_taille = lt.no_grille_taille)
                                            LEFT JOIN critmod AS crit ON (crit.no_critmod = art.no_critmod)

                                            LEFT JOIN niveau1 AS niv1 ON (niv1.no_niveau1 = crit.no_niveau1)
                                            LEFT JOIN niveau2 AS niv2 ON (niv2.no_niveau2 = crit.no_niveau2)
                                            LEFT JOIN niveau3 AS niv3 ON (niv3.no_niveau3 = crit.no_niveau3)
                                            LEFT JOIN niveau4 AS niv4 ON (niv4.no_niveau4 = crit.no_niveau4)
                                            LEFT JOIN collection AS col ON (col.no_collection = crit.no_collection)
                                            LEFT JOIN saison ON (saison.no_saison = crit.no_saison)

                                            LEFT JOIN modele AS mo ON (mo.no_modele = crit.no_modele)
                                            LEFT JOIN marque AS ma ON (ma.no_marque = mo.no_marque)
                                            LEFT JOIN categorie1 AS cat1 ON (cat1.no_categorie1 = mo.no_categorie1)
                                            LEFT JOIN categorie2 AS cat2 ON (cat2.no_categorie2 = mo.no_categorie2)
                                            LEFT JOIN categorie3 AS cat3 ON (cat3.no_categorie3 = mo.no_categorie3)
                                            LEFT JOIN categorie4 AS cat4 ON (cat4.no_categorie4 = mo.no_categorie4)                                            

                                            LEFT JOIN si_critmod AS sicrit ON (sicrit.no_critmod = crit.no_critmod AND sicrit.no_si_site = {0})
                                            LEFT JOIN si_niveau1 AS siniv1 ON (siniv1.no_niveau1 = crit.no_niveau1 AND siniv1.no_si_site = {0})
                                            LEFT JOIN si_niveau2 AS siniv2 ON (siniv2.no_niveau2 = crit.no_niveau2 AND siniv2.no_si_site = {0})
                                            LEFT JOIN si_niveau3 AS siniv3 ON (siniv3.no_niveau3 = crit.no_niveau3 AND siniv3.no_si_site = {0})
                                            LEFT JOIN si_niveau4 AS siniv4 ON (siniv4.no_niveau4 = crit.no_niveau4 AND siniv4.no_si_site = {0})
                                            LEFT JOIN si_modele AS simo ON (simo.no_modele = mo.no_modele AND simo.no_si_site = {0})
                                            LEFT JOIN si_marque AS sima ON (sima.no_marque = ma.no_marque AND sima.no_si_site = {0})
                                            LEFT JOIN si_categorie1 AS sicat1 ON (sicat1.no_categorie1 = cat1.no_categorie1 AND sicat1.no_si_site = {0})
                                            LEFT JOIN si_categorie2 AS sicat2 ON (sicat2.no_categorie2 = cat2.no_categorie2 AND sicat2.no_si_site = {0})
                                            LEFT JOIN si_categorie3 AS sicat3 ON (sicat3.no_categorie3 = cat3.no_categorie3 AND sicat3.no_si_site = {0})
                                            LEFT JOIN si_categorie4 AS sicat4 ON (sicat4.no_categorie4 = cat4.no_categorie4 AND sicat4.no_si_site = {0})
                                        WHERE
                                            mo.no_modele IN ({1}) AND art.no_magasin = {3}
                                        ORDER BY mo.no_modele, art.no_critmod, lt.ordre",
                                    Configuration.NoSite,                           // {0}
                                    ids.GenerationIN(),                             // {1}
                                    GetSQLPublishedProducts("article.no_article"),  // {2}
                                    Configuration.NoMagasinRef,                     // {3}
                                    sqlFieldSelect),                                // {4}
                                row =>
                                {
                                    var data = row.DataReader;

                                    // Rows without a type-0 code are dropped, so variants lacking
                                    // an sku never reach the shop.
                                    if (ExtDataReader.GetString(data, "ref") == null || ExtDataReader.GetString(data, "ref").Trim() == "")
                                    {
                                        // data error ?
                                        return;
                                    }

                                    // Key change: the finished group is rendered, and the next one
                                    // starts from this row.
                                    if (currentModele == null || currentModele.No != ExtDataReader.GetString(data, "no"))
                                    {
                                        if (currentModele != null)
                                        {
                                            currentModele.Render(xmlOutput);
                                        }

                                        currentModele = new InfoModele(this, row.DataReader, args.photosManager, args.classificationManager);
                                    }

                                    currentModele.Add(data);

                                    // Stock is exported for every variant seen, including
                                    // unpublished ones.
                                    critmodsToDo.Add(ExtDataReader.GetInt64(data, "no_critmod"));

                                    // Only published rows contribute the brands, categories,
                                    // collections, seasons and classifications that must be
                                    // re-sent.
                                    if (ExtDataReader.GetBoolean(data, "published"))
                                    {
                                        modeles.Add(ExtDataReader.GetString(data, "mo_no_modele"));
                                        manufacturers.Add(ExtDataReader.GetString(data, "ma_no_marque"));
                                        categories1.Add(ExtDataReader.GetString(data, "cat1_no_categorie1"));
                                        categories2.Add(ExtDataReader.GetString(data, "cat2_no_categorie2"));
                                        categories3.Add(ExtDataReader.GetString(data, "cat3_no_categorie3"));
                                        categories4.Add(ExtDataReader.GetString(data, "cat4_no_categorie4"));
                                        collections.Add(ExtDataReader.GetString(data, "col_no_collection"));
                                        saisons.Add(ExtDataReader.GetString(data, "saison_no_saison"));
                                        classifications.Add(ExtDataReader.GetString(data, "mo_no_classification"));
                                    }
                                });

                        if (currentModele != null)
                        {
                            // The last group has no following row to trigger a flush, so it is
                            // rendered here.
                            currentModele.Render(xmlOutput);
                        }

                        nb += ids.Count;
                    }
                }

                if (nb > 0)
                {
                    args.ctx.Logs.Info("{0} modèles préparés", nb);
                }

                // These calls run after all products are written, so their elements follow the
                // products in the same document.
                PrepareStock(args, critmodsToDo);

                PreparePromos(args, modeles);

                PrepareManufacturer(args, manufacturers);

                PrepareCategorie(args, 1, categories1);
                PrepareCategorie(args, 2, categories2);
                PrepareCategorie(args, 3, categories3);
                PrepareCategorie(args, 4, categories4);

                PrepareCollections(args, collections);
                PrepareSaisons(args, saisons);

                PrepareClassification(args, classifications);

                if (syncManager != null)
                {
                    syncManager.Commit();
                }
            }
        }

        /// <summary>
        /// Writes brands changed since the "marques" checkpoint, plus those in includeList. A brand
        /// used by a published article gets its name, description and photos, while any other brand
        /// gets a deleted marker.
        /// </summary>
        private void PrepareManufacturer(ExecuteOnStreamArgs args, HashSet<string> includeList = null)
        {
            using (args.ctx.Logs.Do("Préparation des informations des marques"))
            {
                var syncManager = new Syncer(args.ctx, GetSyncInfo("marques"), "m", "sim");
                var xmlOutput = args.xmlOutput;
                args.ctx.SQLReader(string.Format(
                    @"SELECT m.no_marque AS m_no_marque, m.nom AS m_nom, sim.libelle AS sim_libelle, sim.description,
                                (SELECT STRING_AGG(lsp.no_photo::VARCHAR, ',' ORDER BY lsp.index) FROM listesequencephoto AS lsp WHERE lsp.no_sequencephoto = sim.no_sequencephoto) AS photos,
                                m.no_marque IN ({2}) AS published
                            FROM marque AS m 
                                LEFT JOIN si_marque AS sim ON (sim.no_marque = m.no_marque AND sim.no_si_site = {1})
                            WHERE
                                {0} OR m.no_marque IN ({3})
                            ORDER BY sim.libelle, m.nom",
                    syncManager.GetSQLWhere(),
                    Configuration.NoSite,
                    GetSQLPublishedProducts("modele.no_marque"),
                    (includeList != null && includeList.Count > 0) ? includeList.GenerationIN() : "0"),
                    row =>
                    {
                        var data = row.DataReader;
                        xmlOutput.WriteStartElement("manufacturer");
                        xmlOutput.WriteAttributeString("ref", ExtDataReader.GetString(data, "m_no_marque"));

                        if (ExtDataReader.GetBoolean(data, "published"))
                        {
                            // Fix bug nom marque manquant
                            xmlOutput.WriteElementString("name", ExtDataReader.GetFirstNonEmpty(data, "sim_libelle", "m_nom"));
                            xmlOutput.WriteElementString("description", ExtDataReader.GetString(data, "description"));

                            if (_Informations.accept_photos > 0)
                            {
                                xmlOutput.WriteElementString("photos", ExtDataReader.GetString(data, "photos"));
                                args.photosManager.Add(ExtDataReader.GetString(data, "photos"));
                            }
                        }
                        else
                        {
                            xmlOutput.WriteAttributeString("deleted", "1");
                        }

                        xmlOutput.WriteEndElement();
                    });
                syncManager.Commit();
            }
        }

        /// <summary>
        /// Writes seasons changed since the "saisons" checkpoint or listed. Seasons used by a
        /// published variant get a name, and the others are marked deleted.
        /// </summary>
        private void PrepareSaisons(ExecuteOnStreamArgs args, HashSet<string> includeList = null)
        {
            using (args.ctx.Logs.Do("Préparation des informations des saisons"))
            {
                var syncManager = new Syncer(args.ctx, GetSyncInfo("saisons"), "t");
                var xmlOutput = args.xmlOutput;
                args.ctx.SQLReader(string.Format(
                    @"SELECT t.no_saison, t.libelle, t.no_saison IN ({1}) AS published FROM saison AS t WHERE {0} OR t.no_saison IN ({2})",
                    syncManager.GetSQLWhere(),
                    GetSQLPublishedProducts("critmod.no_saison"),
                    (includeList != null && includeList.Count > 0) ? includeList.GenerationIN() : "0"),
                    row =>
                    {
                        var data = row.DataReader;
                        xmlOutput.WriteStartElement("category");
                        xmlOutput.WriteAttributeString("type", "season");
                        xmlOutput.WriteAttributeString("ref", ExtDataReader.GetString(data, "no_saison"));


                        if (ExtDataReader.GetBoolean(data, "published"))
                        {
                            xmlOutput.WriteElementString("name", ExtDataReader.GetString(data, "libelle"));
                        }
                        else
                        {
                            xmlOutput.WriteAttributeString("deleted", "1");
                        }

                        xmlOutput.WriteEndElement();
                    });
                syncManager.Commit();
            }
        }

        /// <summary>
        /// Writes collections changed since the "collections" checkpoint or listed. Those used by a
        /// published variant get a name, and the others are marked deleted.
        /// </summary>
        private void PrepareCollections(ExecuteOnStreamArgs args, HashSet<string> includeList = null)
        {
            using (args.ctx.Logs.Do("Préparation des informations des collections"))
            {
                var syncManager = new Syncer(args.ctx, GetSyncInfo("collections"), "t");
                var xmlOutput = args.xmlOutput;
                args.ctx.SQLReader(string.Format(
                    @"SELECT t.no_collection, t.libelle, t.no_collection IN ({1}) AS published FROM collection AS t WHERE {0} OR t.no_collection IN ({2})",
                    syncManager.GetSQLWhere(),
                    GetSQLPublishedProducts("critmod.no_collection"),
                    (includeList != null && includeList.Count > 0) ? includeList.GenerationIN() : "0"),
                    row =>
                    {
                        var data = row.DataReader;
                        xmlOutput.WriteStartElement("category");
                        xmlOutput.WriteAttributeString("type", "collection");
                        xmlOutput.WriteAttributeString("ref", ExtDataReader.GetString(data, "no_collection"));

                        if (ExtDataReader.GetBoolean(data, "published"))
                        {
                            xmlOutput.WriteElementString("name", ExtDataReader.GetString(data, "libelle"));
                        }
                        else
                        {
                            xmlOutput.WriteAttributeString("deleted", "1");
                        }

                        xmlOutput.WriteEndElement();
                    });
                syncManager.Commit();
            }
        }

        /// <summary>
        /// Runs in two passes. The first gathers changed or listed classifications, adds all their
        /// ancestors, and marks the published ones and their ancestors through SetPublished. The
        /// second writes each gathered classification in level order, so parents precede children.
        /// Published entries carry their parent, name, description and photos, and the rest are
        /// marked deleted.
        /// </summary>
        private void PrepareClassification(ExecuteOnStreamArgs args, HashSet<string> includeList = null)
        {
            using (args.ctx.Logs.Do("Préparation des informations des classifications de produits"))
            {
                var syncManager = new Syncer(args.ctx, GetSyncInfo("classification"), "cl", "sicl");
                var xmlOutput = args.xmlOutput;

                if (includeList == null)
                {
                    includeList = new HashSet<string>();
                }

                if (args.classificationManager == null)
                {
                    args.classificationManager = new ClassificationManager(args.ctx, Configuration.NoSite);
                }

                // Here the include list is joined with string.Join rather than GenerationIN. An
                // empty list becomes "0".
                args.ctx.SQLReader(string.Format(
                            @"SELECT cl.no_classification, cl.no_classification IN ({2}) AS published 
                            FROM classification AS cl 
                                LEFT JOIN si_classification AS sicl ON (sicl.no_classification = cl.no_classification AND sicl.no_si_site = {0})
                            WHERE {1} OR cl.no_classification IN ({3})",
                            Configuration.NoSite,
                            syncManager.GetSQLWhere(),
                            GetSQLPublishedProducts("modele.no_classification"),
                            includeList.Count > 0 ? string.Join(", ", includeList) : "0"),
                            row =>
                            {
                                var no = ExtDataReader.GetString(row.DataReader, "no_classification");
                                includeList.Add(no);

                                var info = args.classificationManager.GetInfoCategory(no);

                                if (info != null && ExtDataReader.GetBoolean(row.DataReader, "published"))
                                {
                                    info.SetPublished();
                                }

                                // Walking up the parent chain adds every ancestor, so the shop
                                // always receives a classification's parents along with it.
                                while (info != null)
                                {
                                    includeList.Add(info.No);
                                    info = info.Parent;
                                }
                            });

                if (includeList.Count > 0)
                {
                    args.ctx.SQLReader(string.Format(
                                    @"SELECT cl.no_classification AS cl_no_classification, cl.libelle AS cl_libelle, sicl.libelle AS sicl_libelle, cl.no_classificationlien AS no_lien,                                            
                                            sicl.description,
                                            (SELECT STRING_AGG(lsp.no_photo::VARCHAR, ',' ORDER BY lsp.index) FROM listesequencephoto AS lsp WHERE lsp.no_sequencephoto = sicl.no_sequencephoto) AS photos
                            FROM classification AS cl
                                LEFT JOIN si_classification AS sicl ON (sicl.no_classification = cl.no_classification AND sicl.no_si_site = {1})
                            WHERE
                                cl.no_classification IN ({0})
                            ORDER BY cl.t_niveau, sicl.libelle, cl.libelle",
                        includeList.GenerationIN(),
                        Configuration.NoSite),
                        row =>
                        {
                            var data = row.DataReader;
                            var no = ExtDataReader.GetString(data, "cl_no_classification");
                            xmlOutput.WriteStartElement("category");
                            xmlOutput.WriteAttributeString("type", "c");
                            xmlOutput.WriteAttributeString("ref", no);

                            // The published decision comes from the shared tree. Entries missing
                            // from the tree are marked deleted.
                            var info = args.classificationManager.GetInfoCategory(no);
                            if (info != null && info.Published)
                            {
                                xmlOutput.WriteElementString("parent", ExtDataReader.GetString(data, "no_lien"));
                                xmlOutput.WriteElementString("name", ExtDataReader.GetFirstNonEmpty(data, "sicl_libelle", "cl_libelle"));
                                xmlOutput.WriteElementString("description", ExtDataReader.GetString(data, "description"));
                                if (_Informations.accept_photos > 0)
                                {
                                    xmlOutput.WriteElementString("photos", ExtDataReader.GetString(data, "photos"));
                                    args.photosManager.Add(ExtDataReader.GetString(data, "photos"));
                                }
                            }
                            else
                            {
                                xmlOutput.WriteAttributeString("deleted", "1");
                            }

                            xmlOutput.WriteEndElement();
                        });
                }

                syncManager.Commit();
            }
        }
        /// <summary>
        /// Writes categories of one level, 1 to 4, changed since that level's checkpoint or listed.
        /// The number picks the table, the site table, the checkpoint key and the "c1"…"c4" type.
        /// Categories with no label at all are skipped entirely, not even marked deleted.
        /// </summary>
        private void PrepareCategorie(ExecuteOnStreamArgs args, int noCategory, HashSet<string> includeList = null)
        {
            using (args.ctx.Logs.Do("Préparation des informations des catégories {0}", noCategory))
            {
                var catName = "categorie" + noCategory;
                var syncManager = new Syncer(args.ctx, GetSyncInfo(catName), "c", "sic");
                var xmlOutput = args.xmlOutput;
                args.ctx.SQLReader(string.Format(
                    @"SELECT c.no_{0} AS c_no, c.libelle AS c_libelle, sic.libelle AS sic_libelle, sic.description AS sic_description, sic.summary AS sic_summary, 
                                (SELECT STRING_AGG(lsp.no_photo::VARCHAR, ',' ORDER BY lsp.index) FROM listesequencephoto AS lsp WHERE lsp.no_sequencephoto = sic.no_sequencephoto) AS photos,
                                c.no_{0} IN ({3}) AS published
                            FROM {0} AS c
                                LEFT JOIN si_{0} AS sic ON (sic.no_{0} = c.no_{0} AND sic.no_si_site = {1})
                            WHERE
                                {2} OR c.no_{0} IN ({4})
                            ",
                    catName,
                    Configuration.NoSite,
                    syncManager.GetSQLWhere(),
                    GetSQLPublishedProducts("modele.no_" + catName),
                    (includeList != null && includeList.Count > 0) ? includeList.GenerationIN() : "0"),
                    row =>
                    {
                        var data = row.DataReader;

                        var name = ExtDataReader.GetFirstNonEmpty(data, "sic_libelle", "c_libelle");

                        if (name != "" && name != null)
                        {
                            xmlOutput.WriteStartElement("category");
                            xmlOutput.WriteAttributeString("type", "c" + noCategory);
                            xmlOutput.WriteAttributeString("ref", ExtDataReader.GetString(data, "c_no"));

                            if (ExtDataReader.GetBoolean(data, "published"))
                            {
                                xmlOutput.WriteElementString("name", name);
                                xmlOutput.WriteElementString("meta", ExtDataReader.GetString(data, "sic_summary"));
                                xmlOutput.WriteElementString("description", ExtDataReader.GetString(data, "sic_description"));
                                if (_Informations.accept_photos > 0)
                                {
                                    xmlOutput.WriteElementString("photos", ExtDataReader.GetString(data, "photos"));
                                    args.photosManager.Add(ExtDataReader.GetString(data, "photos"));
                                }
                            }
                            else
                            {
                                xmlOutput.WriteAttributeString("deleted", "1");
                            }

                            xmlOutput.WriteEndElement();
                        }
                    });
                syncManager.Commit();
            }
        }

        /// <summary>
        /// Writes members with a mail who changed since the "clients" checkpoint, judged on the
        /// member or the family. Active members get their details, and quarantined ones are marked
        /// deleted. Rows are ordered by mail, then published, so for a repeated mail PostgreSQL
        /// puts the false row before the true one.
        /// </summary>
        private void PrepareClient(ExecuteOnStreamArgs args)
        {
            using (args.ctx.Logs.Do("Préparation des informations des clients"))
            {
                var syncManager = new Syncer(args.ctx, GetSyncInfo("clients"), "m", "fc");
                var xmlOutput = args.xmlOutput;
                var done = 0;
                // CritAnniv selects which day, month and year columns hold the birth date. optin
                // is true when the member is on diffusion list 32768, the same list CustomerImport
                // updates.
                args.ctx.SQLReader(string.Format(
                    @"SELECT 
                                    m.mail, m.ident, m.nom, m.prenom, m.tel1, m.tel2, m.sexe, m.memo, fc.date_create, EXISTS(SELECT no_membre FROM clidiffusionlien WHERE no_clidiffusion = {2} AND no_membre = m.no_membre) AS optin, m.jj{1} AS birthday, m.mm{1} AS birthmonth, m.aa{1} AS birthyear, 
                                    (m.quarantaine = 0 AND fc.quarantaine = 0) AS published
                                FROM membre AS m
                                    LEFT JOIN familleclient AS fc ON (fc.no_familleclient = m.no_familleclient)
                                WHERE
                                    {0} AND mail IS NOT NULL AND mail <> ''
                                ORDER BY mail, published",
                    syncManager.GetSQLWhere(),
                    Configuration._SpecificConfig.CritAnniv,
                    32768),
                    row =>
                    {
                        var data = row.DataReader;
                        xmlOutput.WriteStartElement("customer");
                        xmlOutput.WriteAttributeString("mail", ExtDataReader.GetString(data, "mail"));

                        if (ExtDataReader.GetBoolean(data, "published"))
                        {
                            if (ExtDataReader.GetString(data, "ident") != "")
                            {
                                xmlOutput.WriteElementString("title", ExtDataReader.GetString(data, "ident").ToUpper());
                            }
                            xmlOutput.WriteElementString("lastname", ExtDataReader.GetString(data, "nom").ToUpper());
                            xmlOutput.WriteElementString("firstname", FormatString.StylePrenom(ExtDataReader.GetString(data, "prenom")));
                            xmlOutput.WriteElementString("phone", ExtDataReader.GetString(data, "tel1"));
                            xmlOutput.WriteElementString("mobile", ExtDataReader.GetString(data, "tel2"));
                            xmlOutput.WriteElementString("optin", ExtDataReader.GetBoolean(data, "optin") ? "1" : "0");
                            xmlOutput.WriteElementString("memo", ExtDataReader.GetString(data, "memo"));

                            // Starts from 1 January 1800 and adds offsets. Year 1985, month 3 and
                            // day 15 give +185 years, then +2 months, then +14 days. A month or
                            // day of 1 needs no offset. A year that is missing or in the future
                            // leaves 1800, and the date is then not sent.
                            var birthdate = new DateTime(1800, 1, 1);
                            if (ExtDataReader.GetInt32(data, "birthyear") > 1800)
                            {
                                if (ExtDataReader.GetInt32(data, "birthyear") <= DateTime.Now.Year)
                                {
                                    birthdate = birthdate.AddYears(ExtDataReader.GetInt32(data, "birthyear") - 1800);
                                }
                            }
                            if (ExtDataReader.GetInt32(data, "birthmonth") > 1 && ExtDataReader.GetInt32(data, "birthmonth") <= 12)
                            {
                                birthdate = birthdate.AddMonths(ExtDataReader.GetInt32(data, "birthmonth") - 1);
                            }
                            if (ExtDataReader.GetInt32(data, "birthday") > 1 && ExtDataReader.GetInt32(data, "birthday") <= 31)
                            {
                                birthdate = birthdate.AddDays(ExtDataReader.GetInt32(data, "birthday") - 1);
                            }
                            if (birthdate.Year > 1900)
                            {
                                xmlOutput.WriteElementString("birthdate", StringSQL.FormatSQLDate(birthdate));
                            }

                            xmlOutput.WriteElementString("date_add", StringSQL.FormatSQLDate(ExtDataReader.GetDateTime(data, "date_create")));
                        }
                        else
                        {
                            xmlOutput.WriteAttributeString("deleted", "1");
                        }

                        xmlOutput.WriteEndElement();
                        done++;
                    });

                if (done > 0)
                {
                    args.ctx.Logs.Info("{0} clients préparés", done);
                }

                syncManager.Commit();
            }
        }

        /// <summary>
        /// Writes vouchers changed since the "bons" checkpoint, judged on the voucher or its
        /// member. A voucher is published when it has a positive amount or percentage, is not
        /// returned or quarantined, is of type 0, 1 or 2, and is either anonymous or tied to an
        /// active member with a mail. Any other voucher is marked deleted.
        /// </summary>
        private void PrepareBons(ExecuteOnStreamArgs args)
        {
            using (args.ctx.Logs.Do("Préparation des informations des bons"))
            {
                var syncManager = new Syncer(args.ctx, GetSyncInfo("bons"), "b", "m");
                var xmlOutput = args.xmlOutput;
                args.ctx.SQLReader(string.Format(
                    @"SELECT 
                                                    COALESCE(m.mail, '') AS mail,
                                                    c.code,
                                                    b.date_emis,
                                                    b.date_validite,
                                                    b.montant,
                                                    b.pourcentage,
                                                    b.libelle,
                                                    b.type_bon, 
                                                    mo.nom AS monnaie_nom,
                                                    mo.symbole AS monnaie_symbole,
                                                    mo.code_int AS monnaie_code,
                                                        (   
                                                            (b.montant > 0 OR (b.pourcentage IS NOT NULL AND b.pourcentage > 0)) AND
                                                            (b.no_membre IS NULL OR (b.no_membre IS NOT NULL AND m.mail <> '' AND m.mail IS NOT NULL AND m.quarantaine = 0)) AND                                                             
                                                            b.n_retour = 0 AND 
                                                            b.date_retour IS NULL AND 
                                                            b.quarantaine = 0 AND 
                                                            b.type_bon IN ({0})                                                            
                                                        ) AS published
                                                    FROM bon AS b 
                                                        LEFT JOIN membre AS m ON (m.no_membre = b.no_membre)
                                                        LEFT JOIN familleclient AS fc ON (fc.no_familleclient = m.no_familleclient)
                                                        LEFT JOIN monnaies AS mo ON (mo.no_monnaies = b.no_monnaies)
                                                        LEFT JOIN code AS c ON (c.no_code = b.no_code)                                    
                                                    WHERE {1}",
                    new int[] { 2, 1, 0 }.GenerationIN(),
                    syncManager.GetSQLWhere()),
                    row =>
                    {
                        var data = row.DataReader;
                        xmlOutput.WriteStartElement("voucher");
                        xmlOutput.WriteAttributeString("ref", ExtDataReader.GetString(data, "code").Trim());
                        xmlOutput.WriteAttributeString("for", ExtDataReader.GetString(data, "mail"));

                        if (ExtDataReader.GetBoolean(data, "published"))
                        {
                            xmlOutput.WriteElementString("name", ExtDataReader.GetString(data, "libelle"));
                            xmlOutput.WriteElementString("type", ExtDataReader.GetString(data, "type_bon"));
                            xmlOutput.WriteElementString("emit_date", StringSQL.FormatSQLDate(ExtDataReader.GetDateTime(data, "date_emis")));

                            var validUntil = StringSQL.FormatSQLDate(ExtDataReader.GetDateTime(data, "date_validite"));
                            // Text comparison: any date formatted in 1980 or later sorts after
                            // "1980", so earlier dates are not sent.
                            if (validUntil.CompareTo("1980") > 0)
                            {
                                xmlOutput.WriteElementString("valid_until", validUntil);
                            }

                            // A stored fraction is sent as a percent, so "0.15" becomes "15.00".
                            // Without a percentage, the amount and its currency are sent instead.
                            var pourcentage = ExtDataReader.GetString(data, "pourcentage");
                            if (pourcentage != null && pourcentage != "" && pourcentage != "0")
                            {
                                xmlOutput.WriteElementString("percentage", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", Convert.ToDecimal(pourcentage) * 100));
                            }
                            else
                            {
                                xmlOutput.WriteElementString("amount", string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:F2}", ExtDataReader.GetDecimal(data, "montant")));
                                xmlOutput.WriteStartElement("currency");
                                xmlOutput.WriteAttributeString("code", ExtDataReader.GetString(data, "monnaie_code").Trim());
                                xmlOutput.WriteAttributeString("symb", ExtDataReader.GetString(data, "monnaie_symbole").Trim());
                                xmlOutput.WriteValue(ExtDataReader.GetString(data, "monnaie_nom"));
                                xmlOutput.WriteEndElement();
                            }
                        }
                        else
                        {
                            xmlOutput.WriteAttributeString("deleted", "1");
                        }

                        xmlOutput.WriteEndElement();
                    });
                syncManager.Commit();
            }
        }

        /// <summary>
        /// Builds and uploads one synchronisation document. Checkpoints are reloaded, so changes
        /// not yet saved are dropped. The XML is written through optional gzip into a temporary
        /// stream, with callback filling the root element. Photos are then reconciled and uploaded,
        /// and the document is enqueued, or only api_run is called when it is empty. Checkpoints
        /// are saved only after all of that succeeds.
        /// </summary>
        private void Execute(ContexteMetier ctx, string infoStr, ExecuteOnStreamDelegate callback)
        {
            using (ctx.Logs.Do(infoStr))
            {
                var isZIP = _PolarisLinkVersion.support_zip;
                var hasInfo = false;

                LoadSyncInfos(ctx);

                Stream stream;
                // In debug mode the document is kept in a temporary file whose name is logged.
                if (ctx.Logs.DebugMode)
                {
                    var filename = ctx.GetTempFilename();
                    ctx.Logs.Debug("Fichier transmis à Prestashop : {0}", filename);

                    stream = File.Open(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
                }
                else
                    stream = TmpStream.CreateWith(_LinkApiMaxUploadSize);

                using (stream)
                {
                    var execArgs = new ExecuteOnStreamArgs();
                    execArgs.ctx = ctx;
                    execArgs.photosManager = new PhotosManager();

                    using (ctx.Logs.Do("Préparation"))
                    {
                        // Fichier
                        var outputXmlSettings = new XmlWriterSettings();
                        // UTF-8 without a byte-order mark, tab indentation. CloseOutput makes
                        // disposing the writer close the whole chain below it.
                        outputXmlSettings.Encoding = new UTF8Encoding(false);
                        outputXmlSettings.IndentChars = "\t";
                        outputXmlSettings.Indent = true;
                        outputXmlSettings.CloseOutput = true;

                        Stream dataOutput;
                        // When the server supports zip, the XML is gzipped on its way into the
                        // stream.
                        if (!isZIP)
                        {
                            dataOutput = new NonClosingStream(stream);
                        }
                        else
                        {
                            dataOutput = new GZipStream(new NonClosingStream(stream), CompressionMode.Compress);
                        }

                        // The byte counter sits above the compression, so it counts uncompressed
                        // XML.
                        using (var trackStream = new StatsStream(dataOutput))
                        {
                            using (var xmlOutput = XmlWriter.Create(trackStream, outputXmlSettings))
                            {
                                execArgs.xmlOutput = xmlOutput;

                                // The root element carries the licence, the program version and
                                // the reference store code ahead of all prepared elements.
                                xmlOutput.WriteStartDocument();
                                xmlOutput.WriteStartElement("import");
                                xmlOutput.WriteAttributeString("pl_licence", ctx.IOLicence.LicenceID);
                                xmlOutput.WriteAttributeString("pl_version", LoadPack.ProductVersion.ToString());
                                xmlOutput.WriteAttributeString("codemag_ref", Configuration.CodeMagasinRef.ToString());

                                // The callback writes into the writer held in execArgs.
                                // Preparation order is set by Sync.
                                callback(execArgs);

                                xmlOutput.WriteEndElement();
                            }

                            hasInfo = trackStream.Written > 130; // éléments non vides dans l'XML de transformation (entête + prop)
                        }

                        // The writer has been disposed by now, closing the chain, so the gzip data
                        // is complete before the stream is flushed and later uploaded.
                        stream.Flush();
                    }

                    //Liste des photos à synchroniser
                    if (execArgs.photosManager.NbPhotos > 0)
                    {
                        // Every photo referenced in the document is handled before the document is
                        // enqueued.
                        using (ctx.Logs.Do("Photos"))
                        {
                            // envoi des etags
                            var queue = new Queue<UInt64>(execArgs.photosManager.Photos);
                            var nb = 0;
                            var nbTotal = execArgs.photosManager.NbPhotos;
                            while (queue.Count > 0)
                            {
                                var ids = new List<UInt64>();
                                while (ids.Count < QueueIterationCount && queue.Count > 0)
                                {
                                    ids.Add(queue.Dequeue());
                                }

                                if (ids.Count > 0)
                                {
                                    // Local tag per photo, in the form "md5-size".
                                    var eTags = new Dictionary<UInt64, string>();

                                    using (ctx.Logs.Do("Recherche des photos manquantes"))
                                    {
                                        ctx.SQLReader(string.Format("SELECT no_photo, CONCAT(md5, '-', size::varchar) FROM photo WHERE no_photo IN ({0})", ids.GenerationIN()),
                                            row =>
                                            {
                                                eTags.Add(Convert.ToUInt64(row.DataReader.GetString(0)), row.DataReader.GetString(1));
                                            });

                                        using (var data = new MemoryStream())
                                        {
                                            // The id list is gzipped only when zip is supported
                                            // and the batch holds more than 100 ids.
                                            var useGZip = isZIP && ids.Count > 100;
                                            Stream dataO;
                                            if (!useGZip)
                                            {
                                                dataO = new NonClosingStream(data);
                                            }
                                            else
                                            {
                                                dataO = new GZipStream(new NonClosingStream(data), CompressionMode.Compress);
                                            }
                                            // Disposing the writer finishes the optional gzip,
                                            // while the MemoryStream stays open for SendToAPI,
                                            // which rewinds it before sending.
                                            using (var writer = new StreamWriter(dataO))
                                            {
                                                writer.Write(string.Join(",", ids));
                                            }

                                            var response = SendToAPI(ctx, "api_photoInfo", data, useGZip ? "application/gzip" : "text/plain");
                                            foreach (var etag in SerializableJSON<LinkApiPhotosResponse[]>.LoadFromJSON(response))
                                            {
                                                // Photos the server already holds with the same tag
                                                // are counted as done and removed, so only missing
                                                // or changed photos are uploaded.
                                                if (eTags.ContainsKey(etag.id_polaris) && eTags[etag.id_polaris] == etag.etag)
                                                {
                                                    nb++;
                                                    eTags.Remove(etag.id_polaris);
                                                }
                                            }
                                        }
                                    }

                                    using (ctx.Logs.Do("Envoi des photos"))
                                    {
                                        foreach (var eTag in eTags)
                                        {
                                            nb++;
                                            // The progress count covers photos skipped and photos
                                            // uploaded. The guard avoids dividing by zero.
                                            ctx.Logs.DoStep("chargement {0}/{1} ({2}%)", nb, nbTotal, nbTotal > 0 ? nb * 100 / nbTotal : 0);

                                            // Photos that cannot be read locally are skipped.
                                            var data = MetierSequencePhoto.GetPhotoStream(ctx, eTag.Key);
                                            if (data != null)
                                            {
                                                ctx.Logs.DoStep("envoi {0}/{1} ({2}%)", nb, nbTotal, nbTotal > 0 ? nb * 100 / nbTotal : 0);

                                                using (data)
                                                {
                                                    SendToAPI(ctx, string.Format("api_storePhoto&id={0}&etag={1}", eTag.Key, eTag.Value), data);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    using (ctx.Logs.Do("Envoi des données au serveur"))
                    {
                        if (hasInfo)
                        {
                            // The stream is rewound by SendToAPI or SendPartsToApi before sending.
                            // Its content type depends on zip support.
                            var result = SendPartsToApi(ctx, "api_enqueueJob", stream, isZIP ? "application/gzip" : "application/xml");

                            try
                            {
                                // Any reply that does not parse as an enqueue result aborts the
                                // run before checkpoints are saved.
                                SerializableJSON<LinkAPIEnqueueResult>.LoadFromJSON(result);
                            }
                            catch
                            {
                                throw new Exception("Le serveur a retourné une erreur non reconnue : " + result);
                            }
                        }
                        else
                        {
                            // With nothing to send, only the api_run endpoint is called.
                            SendToAPI(ctx, "api_run");
                        }

                        // Saving only here means a failed preparation or upload leaves the stored
                        // checkpoints unchanged, so the next run exports the same changes again.
                        SaveSyncInfos(ctx);
                    }
                }
            }
        }

        /// <summary>
        /// Returns a SELECT DISTINCT subquery of one column over the reference store's articles
        /// that are published for this site, priced above zero, sized with a real label, and not
        /// quarantined in any linked table. The quarantine tests sit in WHERE on LEFT JOINed
        /// tables, so a row with a missing linked record fails them. leftJoinAdd is inserted before
        /// WHERE, and sqlWhere is appended with AND.
        /// </summary>
        private string GetSQLPublishedProducts(string sqlFieldSelect = "critmod.no_critmod", string sqlWhere = null, string leftJoinAdd = null)
        {
            var res = string.Format(
                    @"SELECT DISTINCT {0} 
                    FROM article 
                    LEFT JOIN critmod ON (critmod.no_critmod = article.no_critmod)
                    LEFT JOIN modele ON (modele.no_modele = critmod.no_modele)
                    LEFT JOIN si_critmod ON (si_critmod.no_critmod = critmod.no_critmod AND si_critmod.no_si_site = {1})
                    LEFT JOIN libtaille ON (libtaille.no_libtaille = article.no_libtaille)
                    LEFT JOIN classification ON (classification.no_classification = modele.no_classification)                    
                    LEFT JOIN categorie1 ON (categorie1.no_categorie1 = modele.no_categorie1)
                    LEFT JOIN categorie2 ON (categorie2.no_categorie2 = modele.no_categorie2)
                    LEFT JOIN categorie3 ON (categorie3.no_categorie3 = modele.no_categorie3)
                    LEFT JOIN categorie4 ON (categorie4.no_categorie4 = modele.no_categorie4)
                    LEFT JOIN collection ON (collection.no_collection = critmod.no_collection)
                    LEFT JOIN saison ON (saison.no_saison = critmod.no_saison)
                    LEFT JOIN niveau1 ON (niveau1.no_niveau1 = critmod.no_niveau1)
                    LEFT JOIN niveau2 ON (niveau2.no_niveau2 = critmod.no_niveau2)
                    LEFT JOIN niveau3 ON (niveau3.no_niveau3 = critmod.no_niveau3)
                    LEFT JOIN niveau4 ON (niveau4.no_niveau4 = critmod.no_niveau4)
                    {3}
                    WHERE
                        article.quarantaine = 0 AND critmod.quarantaine = 0 AND modele.quarantaine = 0 AND si_critmod.published > 0 AND
                        libtaille.quarantaine = 0 AND libtaille.libelle <> '.' AND libtaille.libelle <> '' AND
                        article.no_magasin = {2} AND article.pva > 0 AND collection.quarantaine = 0 AND saison.quarantaine = 0 AND 
                        classification.quarantaine = 0 AND
                        niveau1.quarantaine = 0 AND niveau2.quarantaine = 0 AND niveau3.quarantaine = 0 AND niveau4.quarantaine = 0 AND
                        categorie1.quarantaine = 0 AND categorie2.quarantaine = 0 AND categorie3.quarantaine = 0 AND categorie4.quarantaine = 0                        
                    ",
                    sqlFieldSelect,
                    Configuration.NoSite,
                    Configuration.NoMagasinRef,
                    leftJoinAdd);

            if (sqlWhere != null)
            {
                res += " AND (" + sqlWhere + ")";
            }

            return res;
        }
    }
}
