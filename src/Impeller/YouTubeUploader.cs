/*
 * Uploads a video to YouTube on a background thread. Upload starts a thread running UploadAsync
 * and returns an UploadTask at once; the caller watches that task for progress, completion, errors
 * and the final watch URL. UploadAsync gets a ClientLogin token from Authenticate and builds a
 * multipart/related body of Atom metadata plus the raw video. It then puts hand-written HTTP
 * headers in front, writes the request over its own TLS socket in fixed-size chunks, and scans the
 * reply for the video id. The metadata fields are set on the instance just before
 * GenerateVideoMetadataXml reads them.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Text;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using System.Threading;

namespace Impeller
{
	public sealed class YouTubeUploader
	{
		private readonly string _userAgent;
		private readonly string _username;
		private readonly string _password;
		
		public static readonly string SourceName;
		public static readonly string DeveloperKey;

		// YouTube-specific constants
		public static readonly Uri ClientLoginUrl;
		public static readonly string VideoUploadDomain;
		public static readonly string VideoUploadPath;

		private static readonly string MimeBoundaryChars;
		private static readonly int MimeBoundaryLength;
		private static readonly int UploadChunkSize;

		static YouTubeUploader()
		{

			// Escaped here because Authenticate pastes it straight into the form body, while the
			// user name and password are escaped there.
			SourceName = Uri.EscapeDataString("FRACT OSC");
			DeveloperKey = "YOUR_DEVELOPER_KEY";

			ClientLoginUrl = new Uri("https://www.google.com/youtube/accounts/ClientLogin");
			VideoUploadDomain = "uploads.gdata.youtube.com";
			VideoUploadPath = "/feeds/api/users/default/uploads";

			MimeBoundaryChars = "abcdefghijklmnopqrstuvwxyz0123456789";
			MimeBoundaryLength = 24;
			// Bytes per SslStream.Write in UploadAsync, which also sets how finely progress is
			// reported.
			UploadChunkSize = 8192;


			// Installed process-wide, so it applies to ServicePointManager connections such as the
			// WebClient in Authenticate; the SslStream in UploadAsync is given no callback and
			// uses its own default checks.
			ServicePointManager.ServerCertificateValidationCallback = Validator;
		}

		/// <summary>
		/// Shared by GenerateBoundaryString across all instances.
		/// </summary>
		private static Random _random = new Random();

		public YouTubeUploader(string userAgent, string username, string password){
			this._userAgent = userAgent;
			this._username = username;
			this._password = password;
		}

		/// <summary>
		/// Accepts a server certificate only when SslPolicyErrors is None.
		/// </summary>
		public static bool Validator (object sender,X509Certificate certificate,System.Security.Cryptography.X509Certificates.X509Chain chain,System.Net.Security.SslPolicyErrors sslPolicyErrors){
			return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
		}

		/// <summary>
		/// Set in UploadAsync and read by GenerateVideoMetadataXml, so they hold the values of the
		/// latest upload started on this instance.
		/// </summary>
		private string _metaTitle;
		private string _metaDescription;
		private string _metaTags;

		public UploadTask Upload(byte[] videoData, string metaTitle, string metaDescription, string metaTags)
		{ 
			var ret = new UploadTask ();
			// The thread reports only through ret, so results are seen by polling its fields.
			var thread = new Thread (() => this.UploadAsync (videoData, metaTitle, metaDescription, metaTags, ret));
			thread.Start ();
			return ret;
		}

		private byte[] Combine(byte[][] arrays)
		{
			// Sizes the result to the total length, then copies each array right after the
			// previous one; lengths 3 and 5 give an 8-byte array with the second array starting at
			// offset 3.
			var ret = new byte[arrays.Sum(a => a.Length)];
			var offset = 0;
			foreach (byte[] data in arrays) {
				Buffer.BlockCopy(data, 0, ret, offset, data.Length);
				offset += data.Length;
			}
			return ret;
		}
		
		private void UploadAsync(byte[] videoData, string metaTitle, string metaDescription, string metaTags, UploadTask uploadTask)
		{
			try {
				var auth = Authenticate(_username, _password);
				
				// Our slug is the name of the file associated with this upload.
				// It's not particularly important, only that it is not empty and ends in .ogv
				var slug = "solution.ogv";
				
				// Now we actually take the time to build the segment of the request we need
				// to upload our video file -- and only our video file. (That is, we can only
				// upload one file per segment, so we have to spend some time to build a segment
				// to house the XML that describes our file.)
				var boundary = GenerateBoundaryString();
				
				_metaTitle = metaTitle;
				_metaDescription = metaDescription;
				_metaTags = metaTags;

				Func<string,byte[]> toUtf8Bytes = s => Encoding.UTF8.GetBytes(s);

				// Layout: opening boundary, metadata part (its headers come from
				// GenerateVideoMetadataXml), separator, video part, then the closing boundary
				// marked by the trailing "--".
				var multipartBody = Combine (new byte[][] {
					toUtf8Bytes ("--" + boundary + "\r\n"),
					toUtf8Bytes (GenerateVideoMetadataXml ()),
					toUtf8Bytes ("\r\n--" + boundary + "\r\n"),
					GenerateVideoSegment (videoData),
					toUtf8Bytes ("\r\n--" + boundary + "--")
				});
				
				// The two empty strings end the join with CRLF CRLF, the blank line that separates
				// headers from body. Content-Length counts only multipartBody. Connection: close
				// lets the server end the stream after replying, so the read loop can see zero
				// bytes.
				var stringRequestSegment = string.Join("\r\n",
					string.Format("POST {0} HTTP/1.1", VideoUploadPath),
					"Host: " + VideoUploadDomain,
					"User-Agent: " + this._userAgent,
					string.Format("Authorization: GoogleLogin auth=\"{0}\"", auth),
					"GData-Version: 2",
					"X-GData-Key: key=" + DeveloperKey,
					"Slug: " + slug,
					string.Format("Content-Type: multipart/related; boundary=\"{0}\"", boundary),
					string.Format("Content-Length: {0}", multipartBody.Length),
					"Connection: close",
					string.Empty,
					string.Empty);
				
				var request = Combine (new byte[][] {
					toUtf8Bytes(stringRequestSegment),
					multipartBody,
				});
				
				using (var client = new TcpClient(VideoUploadDomain, 443))
				using (var stream = new SslStream(client.GetStream(), false))
				{
					stream.AuthenticateAsClient(VideoUploadDomain);
					// Ceiling division: 20000 bytes gives 19999 / 8192 + 1 = 3 chunks of 8192,
					// 8192 and 3616 bytes, with progress set to 0, 1/3 and 2/3 after each write.
					var chunks = (request.Length - 1) / UploadChunkSize + 1;
					for (var i = 0; i < chunks; i++) {
						// Cancelling stops sending mid-request but still falls through to the
						// response read below.
						if (uploadTask.ShouldCancel) break;
						var index = i * UploadChunkSize;
						var amountToWrite = Math.Min(request.Length - index, UploadChunkSize);
						stream.Write(request, index, amountToWrite);
						uploadTask.Progress = (float)i / chunks;
					}
					
					var response = string.Empty;
					var n = 0;
					var readBuffer = new byte[1024];
					var started = DateTime.UtcNow;
					stream.ReadTimeout = 5000;
					try {
						// Reads until the closing id tag arrives, the server closes the stream, or
						// 5 seconds pass; a read timeout surfaces as IOException and is swallowed,
						// keeping whatever was read.
						while (! response.Contains("</yt:videoid>") && (DateTime.UtcNow - started).TotalMilliseconds < 5000) {
							n = stream.Read(readBuffer, 0, 1024);
							if (n <= 0) break;
							response += Encoding.ASCII.GetString(readBuffer, 0, n);
						}
					} catch (IOException) {
					}
					if (response.Contains ("<yt:videoid>")) {
						// For "<yt:videoid>abc</yt:videoid>" idStart is 12 and idEnd is 15, giving
						// "abc". If no id is found, YouTubeURL stays unset and no error is
						// flagged.
						int idStart = response.IndexOf ("<yt:videoid>") + "<yt:videoid>".Length;
						int idEnd = response.IndexOf ("</yt:videoid>");
						if (idStart != -1 && idEnd != -1 && idEnd > idStart) {
							string videoId = response.Substring(idStart,idEnd-idStart);
							uploadTask.YouTubeURL = "http://www.youtube.com/watch?hd=1&v=" + videoId;
						}
					}
				}
			} catch (WebException ex) {
				UnityEngine.Debug.LogError ("Error uploading: "+ex);
				var httpResponse = ex.Response as HttpWebResponse;
				if (httpResponse != null) {
					UnityEngine.Debug.LogError ("Status Code : " + httpResponse.StatusCode);
					UnityEngine.Debug.LogError ("Status Description : " + httpResponse.StatusDescription);
					
					using(var stream = new StreamReader(httpResponse.GetResponseStream()))
					{
						UnityEngine.Debug.LogError(stream.ReadToEnd());
					}
				}
				uploadTask.ErrorOccurred = true;
			} catch (Exception ex){
				UnityEngine.Debug.LogError ("Error uploading: " + ex);
				uploadTask.ErrorOccurred = true;
			} finally {
				// Runs on every path, and comes after ErrorOccurred has been set on failure.
				uploadTask.Completed = true;
			}
		}

		private string GenerateVideoMetadataXml() {
			var atomString = string.Join("\n",
				"<entry xmlns=\"http://www.w3.org/2005/Atom\"",
				"  xmlns:media=\"http://search.yahoo.com/mrss/\"",
				"  xmlns:yt=\"http://gdata.youtube.com/schemas/2007\">",
				"  <media:group>",
				"    <media:title type=\"plain\">{0}</media:title>",
				"    <media:description type=\"plain\">",
				"      {1}",
				"    </media:description>",
				"    <media:category scheme=\"http://gdata.youtube.com/schemas/2007/categories.cat\">",
				"      Games",
				"    </media:category>",
				"    <media:keywords>{2}</media:keywords>",
				"  </media:group>",
				"</entry>"
			);
			// The template has no other braces, so string.Format only fills the title, description
			// and keywords slots.
			atomString = string.Format (atomString, _metaTitle, _metaDescription, _metaTags);
			// The part's own header and blank line go before the XML, since the multipart framing
			// in UploadAsync adds no headers for this part.
			return "Content-Type: application/atom+xml; charset=UTF-8\r\n\r\n" + atomString;
		}

		private byte[] GenerateVideoSegment(byte[] videoData)
		{
			// Marks the bytes as binary Ogg video; the two empty strings end the part headers with
			// a blank line before the raw video.
			var headerSegment = Encoding.UTF8.GetBytes(string.Join("\r\n",
				"Content-Type: video/ogg",
				"Content-Transfer-Encoding: binary",
				string.Empty,
				string.Empty));
			
			return Combine(new byte[][] {
				headerSegment,
				videoData
			});
		}

		public string Authenticate(string username, string password)
		{
			UnityEngine.Debug.Log ("authenticating"+username);
			var formContent = string.Format(
				"Email={0}&Passwd={1}&service=youtube&source={2}",
				Uri.EscapeDataString(username),
				Uri.EscapeDataString(password),
				SourceName);
			
			var webClient = new WebClient();
			webClient.Headers.Add("Content-Type", "application/x-www-form-urlencoded");
			string response = webClient.UploadString(ClientLoginUrl, formContent);
			
			// Multiline lets ^ and $ match at line breaks, which picks the Auth= line out of the
			// multi-line reply.
			var regex = new Regex("^Auth=(.*)$", RegexOptions.Multiline);
			var match = regex.Match(response);
			
			// This exception is caught by UploadAsync's general catch, which sets ErrorOccurred.
			if( ! match.Success)
				throw new Exception("Failed to authenticate with YouTube server.");

			return match.Groups[1].Value;
		}

		public static string GenerateBoundaryString()
		{
			var result = new StringBuilder();
			// Builds 24 characters, each drawn uniformly from the 36 lowercase letters and digits.
			for(int i = 0; i < MimeBoundaryLength; i++)
			{
				var index = _random.Next(MimeBoundaryChars.Length);
				var c = MimeBoundaryChars[index];
				result.Append(c);
			}
			return result.ToString();
		}
	}
}
