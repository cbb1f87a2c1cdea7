// The stand-in for the outside services the code calls, NOT the real services: the routing
// service of ServiceAccessHelper (RouteUserPortal.ashx and the portals it routes to), the
// update service of ObbeNia (Updates/Polling.aspx, Updates/Recovery.aspx) and the services
// login (Auth/Login, for the data's account), the ratings service (Music/SetRatings keeps the
// ratings posted to it, Music/GetRatings answers them), the radio service (Radio/GetStations, the
// stations' streams, Logging/UploadLog for the play logs), the services that only need a plain
// answer (the WiFi network check, the location lookup), and the music catalog of Get More Music
// (its categories, albums by artist, the tracks' files), the music downloads (a track, an album,
// a mix like a track or artist). Every answer comes
// from its data file; it listens on http://127.0.0.1:<port>/ only and logs each request.
//   Usage: ServiceReplacement <port> [data file, default services.xml beside the program]
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml;

namespace ServiceReplacement
{
	class ServiceReplacement
	{
		private XmlDocument _data=new XmlDocument();
		private string _base;

		static int Main(string[] args)
		{
			if (args.Length<1)
			{
				Console.WriteLine("Usage: ServiceReplacement <port> [data file]");
				return 1;
			}
			string dataFile=args.Length>1 ? args[1] : Path.Combine(AppContext.BaseDirectory,"services.xml");
			new ServiceReplacement(int.Parse(args[0]),dataFile).Run();
			return 0;
		}

		public ServiceReplacement(int port,string dataFile)
		{
			_base="http://127.0.0.1:" + port + "/";
			_data.Load(dataFile);
		}

		private void Run()
		{
			HttpListener listener=new HttpListener();
			listener.Prefixes.Add(_base);
			listener.Start();
			Console.WriteLine("listening on {0}",_base);
			while(true)
			{
				HttpListenerContext context=listener.GetContext();
				string body=null;
				try
				{
					body=Answer(context.Request,context.Response);
				}
				catch(Exception e)
				{
					Console.WriteLine("error: {0}",e.Message);
					context.Response.StatusCode=500;
				}
				// Logged before the answer leaves, so a caller that has its answer finds it logged.
				Console.WriteLine("{0} {1} -> {2}",context.Request.HttpMethod,context.Request.RawUrl,context.Response.StatusCode);
				int pause=SlowFile(context.Request);
				if (body!=null && pause>0)
				{
					new System.Threading.Thread(() => SendSlowly(context,Encoding.UTF8.GetBytes(body),pause)).Start();
					continue;
				}
				if (body!=null)
				{
					byte[] bytes=Encoding.UTF8.GetBytes(body);
					context.Response.ContentLength64=bytes.Length;
					context.Response.OutputStream.Write(bytes,0,bytes.Length);
				}
				context.Response.Close();
			}
		}

		// A catalog track marked slow="<ms>" has its file (GetMedia) sent a byte at a time, <ms>
		// apart, as over a slow link, on a thread of its own so other requests are answered meanwhile.
		private int SlowFile(HttpListenerRequest request)
		{
			XmlElement track=_data.SelectSingleNode("/services/catalog//track[@id='" + (request.QueryString["id"] ?? "").Replace("'","") + "']") as XmlElement;
			return request.Url.AbsolutePath.EndsWith("/GetMedia") && track!=null && track.HasAttribute("slow") ? int.Parse(track.GetAttribute("slow")) : 0;
		}

		private static void SendSlowly(HttpListenerContext context,byte[] bytes,int pause)
		{
			try
			{
				context.Response.ContentLength64=bytes.Length;
				for (int i=0;i<bytes.Length;i++)
				{
					context.Response.OutputStream.Write(bytes,i,1);
					System.Threading.Thread.Sleep(pause);
				}
				context.Response.Close();
				Console.WriteLine("{0} {1} sent",context.Request.HttpMethod,context.Request.RawUrl);
			}
			catch (Exception)
			{
				// the caller broke the transfer off
				Console.WriteLine("{0} {1} broken off",context.Request.HttpMethod,context.Request.RawUrl);
			}
		}

		private string Answer(HttpListenerRequest request,HttpListenerResponse response)
		{
			string path=request.Url.AbsolutePath.Substring(1);
			string zinfo=request.QueryString["_zinfo"];
			XmlElement service=_data.DocumentElement.SelectSingleNode("*[@path='" + path.Replace("'","") + "']") as XmlElement;
			if (service!=null && service.Name=="ratings") return Ratings(service,request,response);
			if (service!=null && service.Name=="playlists") return MakePlaylist(request,response);
			if (service!=null && service.Name=="catalog") return Catalog(path,request,response);
			if (service!=null && service.Name=="route") return Route(service,ParseZInfo(zinfo),response);
			if (service!=null && service.Name=="update") return Update(service,ParseZInfo(zinfo),response);
			if (service!=null && service.Name=="radio") return Radio(service,response);
			if (service!=null && service.Name=="playlog") return UploadLog(request,response);
			if (IsRadioStream(path)) return Body(response,"audio/mpeg","ID3");
			if (service!=null && service.Name=="ok") return Ok(service,request);
			if (service!=null && service.Name=="login") return Login(service,request,response);
			if (IsTracks(path)) return Tracks(path,request,response);
			if (service!=null && (service.Name=="albums" || service.Name=="mixes")) return AlbumOrMix(service,request,response);
			if (IsPortal(request.Url.AbsolutePath)) return Body(response,"text/html","<html><body>User portal " + path + "</body></html>");
			// the licence service refuses every request under its path
			XmlElement licence=_data.DocumentElement.SelectSingleNode("licence") as XmlElement;
			response.StatusCode=licence!=null && path.StartsWith(licence.GetAttribute("path")) ? 403 : 404;
			return null;
		}

		// _zinfo is "names=value,...": names with equal values are run together (vb=2 is v=2,b=2).
		private static Hashtable ParseZInfo(string zinfo)
		{
			Hashtable values=new Hashtable();
			if (zinfo==null) return values;
			foreach(string entry in zinfo.Split(','))
			{
				int eq=entry.IndexOf('=');
				if (eq<0) continue;
				foreach(char name in entry.Substring(0,eq)) values[name.ToString()]=entry.Substring(eq+1);
			}
			return values;
		}

		private string Route(XmlElement service,Hashtable zinfo,HttpListenerResponse response)
		{
			foreach(XmlElement device in service.SelectNodes("device"))
			{
				if (device.GetAttribute("id")!=zinfo["d"] as string) continue;
				response.Redirect(device.GetAttribute("portal").Replace("{base}",_base));
				return null;
			}
			response.StatusCode=500;
			response.Headers.Add("X-ZSI-Result",service.GetAttribute("unknownCode"));
			return Body(response,"text/html","<html><body>Unknown device</body></html>");
		}

		private bool IsPortal(string path)
		{
			foreach(XmlElement device in _data.SelectNodes("/services/route/device"))
			{
				if (new Uri(device.GetAttribute("portal").Replace("{base}",_base)).AbsolutePath==path) return true;
			}
			return false;
		}

		private string Update(XmlElement service,Hashtable zinfo,HttpListenerResponse response)
		{
			string id=zinfo["d"] as string;
			XmlElement model=null;
			foreach(XmlElement candidate in service.SelectNodes("model"))
			{
				if (id!=null && id.StartsWith(candidate.GetAttribute("id"))) model=candidate;
			}
			if (model==null)
			{
				response.StatusCode=404;
				return null;
			}
			response.Headers.Add("X-EVRETIX-PollingInterval",service.GetAttribute("pollingInterval"));

			XmlElement zcl=model.SelectSingleNode("*") as XmlElement;
			if (zcl==null) return Body(response,"text/xml",model.InnerText);
			zcl=(XmlElement)zcl.CloneNode(true);
			for(int i=zcl.ChildNodes.Count-1;i>=0;i--)
			{
				XmlElement statement=zcl.ChildNodes[i] as XmlElement;
				if (statement==null) continue;
				string key=statement.GetAttribute("if");
				if (key.Length>0 && !IsBelow(zinfo[key] as string,statement.GetAttribute("below"))) zcl.RemoveChild(statement);
				statement.RemoveAttribute("if");
				statement.RemoveAttribute("below");
			}
			if (zcl.SelectSingleNode("*")!=null) return Body(response,"text/xml",zcl.OuterXml.Replace("{base}",_base));
			response.StatusCode=304;
			return null;
		}

		private static bool IsBelow(string version,string latest)
		{
			Version have,want;
			return Version.TryParse(version,out have) && Version.TryParse(latest,out want) && have<want;
		}

		// The answer is the element's XML content, else its text; a posted body is logged first.
		private static string Ok(XmlElement service,HttpListenerRequest request)
		{
			if (request.HasEntityBody) Console.WriteLine("{0} {1} body: {2}",request.HttpMethod,request.RawUrl,new StreamReader(request.InputStream).ReadToEnd());
			XmlElement answer=service.SelectSingleNode("*") as XmlElement;
			return answer!=null ? answer.OuterXml : service.InnerText;
		}
		// HTTP Basic "user:password" of the account answers the text; none or another a 401 with its code.
		private static string Login(XmlElement service,HttpListenerRequest request,HttpListenerResponse response)
		{
			string auth=request.Headers["Authorization"];
			if (auth!=null && auth.StartsWith("Basic "))
			{
				string[] given=Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))).Split(':',2);
				XmlElement account=service.SelectSingleNode("account") as XmlElement;
				if (account!=null && given.Length==2 && given[0]==account.GetAttribute("user") && given[1]==account.GetAttribute("password")) return service.InnerText;
			}
			response.StatusCode=401;
			response.Headers.Add("X-ZSI-Result",service.GetAttribute(auth==null ? "required" : "failed"));
			return null;
		}
		// --- the ratings service ---
		// The ratings kept: the data's, then those posted (zsi:Track, zsi:Artist, zsi:Album with
		// their ID), a later one replacing the one of the same kind and ID.
		private XmlDocument _ratings;

		// SetRatings (a POST, its body logged) keeps the posted ratings; both answer every rating kept.
		private string Ratings(XmlElement service,HttpListenerRequest request,HttpListenerResponse response)
		{
			if (_ratings==null)
			{
				_ratings=new XmlDocument();
				_ratings.LoadXml(_data.SelectSingleNode("/services/ratings/*").OuterXml);
			}
			if (request.HasEntityBody)
			{
				string body=new StreamReader(request.InputStream).ReadToEnd();
				Console.WriteLine("{0} {1} body: {2}",request.HttpMethod,request.RawUrl,body);
				XmlDocument posted=new XmlDocument();
				posted.LoadXml(body);
				foreach(XmlElement rating in posted.DocumentElement.SelectNodes("*"))
				{
					XmlNode same=_ratings.DocumentElement.SelectSingleNode("*[name()='" + rating.Name + "' and @ID='" + rating.GetAttribute("ID").Replace("'","") + "']");
					if (same!=null) _ratings.DocumentElement.RemoveChild(same);
					_ratings.DocumentElement.AppendChild(_ratings.ImportNode(rating,true));
				}
			}
			return Body(response,"text/xml",_ratings.DocumentElement.OuterXml);
		}

		// --- the playlist service ---
		private int _playlists;

		// MakePlaylist (a POST, its body logged) answers the posted zsi:Playlist with its ID: the one
		// it carries, else a new one.
		private string MakePlaylist(HttpListenerRequest request,HttpListenerResponse response)
		{
			string body=new StreamReader(request.InputStream).ReadToEnd();
			Console.WriteLine("{0} {1} body: {2}",request.HttpMethod,request.RawUrl,body);
			XmlDocument posted=new XmlDocument();
			posted.LoadXml(body);
			if (!posted.DocumentElement.HasAttribute("ID")) posted.DocumentElement.SetAttribute("ID","PL" + System.Threading.Interlocked.Increment(ref _playlists));
			return Body(response,"text/xml",posted.DocumentElement.OuterXml);
		}

		// --- the music catalog ---
		// GetCategory?id= answers the category with its items, a category among them without its
		// own; SearchAlbums?artist=&exact= the album categories of that artist (exact=1 the whole
		// name, else a part, any case) with their tracks; GetMedia?id= a track's tiny file. A track
		// ref is the track of that id; every track answered gets its file as its uri.
		private string Catalog(string path,HttpListenerRequest request,HttpListenerResponse response)
		{
			XmlElement catalog=(XmlElement)_data.SelectSingleNode("/services/catalog[category]");
			string id=request.QueryString["id"] ?? "";
			XmlElement answer=null;
			foreach(XmlElement e in catalog.SelectNodes(".//*[@id]"))
			{
				if (e.GetAttribute("id")==id) answer=e;
			}
			if (path.EndsWith("/GetMedia") && answer!=null && answer.Name=="track") return Body(response,"audio/mpeg","ID3 " + id);
			if (path.EndsWith("/SearchAlbums"))
			{
				string artist=(request.QueryString["artist"] ?? "").ToLowerInvariant();
				bool exact=request.QueryString["exact"]=="1";
				answer=_data.CreateElement("albums");
				foreach(XmlElement album in catalog.SelectNodes(".//category[@album='1']"))
				{
					string by=album.GetAttribute("description").ToLowerInvariant();
					if (artist.Length>0 && (exact ? by==artist : by.Contains(artist))) answer.AppendChild(album.CloneNode(true));
				}
			}
			else if (path.EndsWith("/GetCategory") && answer!=null && answer.Name=="category")
			{
				answer=(XmlElement)answer.CloneNode(true);
				foreach(XmlElement item in answer.SelectNodes("category")) item.InnerXml="";
			}
			else
			{
				response.StatusCode=404;
				return null;
			}
			foreach(XmlElement track in new System.Collections.Generic.List<XmlNode>(answer.SelectNodes(".//track[@ref]").Cast<XmlNode>()))
			{
				string trackID=track.GetAttribute("ref");
				foreach(XmlElement e in catalog.SelectNodes(".//track[@id]"))
				{
					if (trackID.Length>0 && e.GetAttribute("id")==trackID) track.ParentNode.ReplaceChild(e.CloneNode(true),track);
				}
			}
			foreach(XmlElement track in answer.SelectNodes(".//track")) track.SetAttribute("uri",_base + "Yahoo/Music/GetMedia?id=" + Uri.EscapeDataString(track.GetAttribute("id")));
			return Body(response,"text/xml",answer.OuterXml);
		}

		// ---- The music downloads: the downloadable tracks and their files ----

		private XmlElement TracksService(string path)
		{
			return _data.DocumentElement.SelectSingleNode("tracks[@path='" + path.Replace("'","") + "' or @file='" + path.Replace("'","") + "']") as XmlElement;
		}
		private bool IsTracks(string path)
		{
			return TracksService(path)!=null;
		}
		// A known trackId answers its zsi:Track (at the track service's path) or its file (at the
		// file path); an unknown one a 404 whose X-ZSI-Result is the notFound code.
		private string Tracks(string path,HttpListenerRequest request,HttpListenerResponse response)
		{
			XmlElement service=TracksService(path);
			string id=request.QueryString["trackId"] ?? "";
			XmlElement track=service.SelectSingleNode("track[@id='" + id.Replace("'","") + "']") as XmlElement;
			if (track==null)
			{
				response.StatusCode=404;
				response.Headers.Add("X-ZSI-Result",service.GetAttribute("notFound"));
				return null;
			}
			if (path==service.GetAttribute("file")) return Body(response,"audio/mpeg",track.GetAttribute("file"));
			return Body(response,"text/xml",((XmlElement)track.SelectSingleNode("*")).OuterXml);
		}

		// GetAlbum?albumId=&trackId= answers the zsi:Album of that album (without one, the track's)
		// with its downloadable tracks; GetPlaylistLikeTrack?trackId= and GetPlaylistLikeArtist?artistId=
		// (the zsi:Artist Name) a zsi:Playlist named after the track or artist, of the other
		// artists' tracks. Nothing to answer is a 404.
		private string AlbumOrMix(XmlElement service,HttpListenerRequest request,HttpListenerResponse response)
		{
			const string zsi="http://services.example/webservices/";
			string trackID=request.QueryString["trackId"], album=request.QueryString["albumId"], artist=request.QueryString["artistId"];
			XmlElement seed=_data.SelectSingleNode("/services/tracks/track[@id='" + (trackID ?? "").Replace("'","") + "']/*") as XmlElement;
			string name;
			if (service.Name=="albums") name=album ?? (seed!=null ? seed["zsi:Album"].GetAttribute("Name") : null);
			else name=artist!=null ? "Like " + artist : seed!=null ? "Like " + seed["zsi:Song"]["zsi:Title"].InnerText : null;
			XmlDocument answer=new XmlDocument();
			XmlElement root=answer.CreateElement("zsi",service.Name=="albums" ? "Album" : "Playlist",zsi);
			XmlElement list=answer.CreateElement("zsi","Tracklist",zsi);
			answer.AppendChild(root).AppendChild(list);
			if (name!=null) foreach(XmlElement track in _data.SelectNodes("/services/tracks/track/*"))
			{
				bool wanted=service.Name=="albums" ? track["zsi:Album"].GetAttribute("Name")==name
					: track["zsi:Artist"].GetAttribute("Name")!=(artist ?? seed["zsi:Artist"].GetAttribute("Name"));
				if (wanted) list.AppendChild(answer.ImportNode(track,true));
			}
			if (!list.HasChildNodes)
			{
				response.StatusCode=404;
				return null;
			}
			root.SetAttribute("Name",name);
			return Body(response,"text/xml",answer.OuterXml);
		}

		// --- the radio service ---
		// GetStations answers the lineup, its stream URLs pointing back here.
		private string Radio(XmlElement service,HttpListenerResponse response)
		{
			return Body(response,"text/xml",service.SelectSingleNode("stations").OuterXml.Replace("{base}",_base));
		}

		// A station's stream (Stream/<station id>): a tiny file.
		private bool IsRadioStream(string path)
		{
			XmlElement radio=_data.DocumentElement.SelectSingleNode("radio") as XmlElement;
			if (radio==null || !path.StartsWith(radio.GetAttribute("streams"))) return false;
			string id=path.Substring(radio.GetAttribute("streams").Length).Replace("'","");
			return radio.SelectSingleNode("stations/category/station[@id='" + id + "']")!=null;
		}

		// UploadLog (a POST) keeps the posted log in the replacement's log: its lines joined by " | ".
		private static string UploadLog(HttpListenerRequest request,HttpListenerResponse response)
		{
			string body=new StreamReader(request.InputStream).ReadToEnd();
			Console.WriteLine("{0} {1} body: {2}",request.HttpMethod,request.RawUrl,body.TrimEnd('\n').Replace("\n"," | "));
			return Body(response,"text/plain","ok");
		}

		private static string Body(HttpListenerResponse response,string contentType,string body)
		{
			response.ContentType=contentType;
			return body;
		}
	}
}
