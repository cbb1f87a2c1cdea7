/*
 * Runs a command-line tool that takes one command, FindUserPack, plus dash-prefixed switches, and
 * prints the outcome to stdout as a small XML document. Run removes the switches through
 * ExtractParameters, which sets the verbose flag and the trust policy state that later calls
 * share, then dispatches to FindUserPack. FindUserPack installs a process-wide certificate
 * callback bound to that policy, follows up to five HTTP redirects by hand, and writes the final
 * URL without its query string. Every failure ends in WriteOutput with a non-zero code, either the
 * value from a result-code header or -1.
 */
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Net;
using System.Net.Security;

namespace ServiceAccessHelper
{
	// HelperApp is a console application designed to do things that
	// the Web service doesn't have any infrastructure for - such as accessing
	// an external script-based service.
	// Tasks performed here can do heavy manipulations on data in ways that are
	// difficult to anticipate.
	class HelperApp
	{
		/// <summary>
		/// Shared between switch parsing, which sets its flags and debug index, and the certificate
		/// callback. Switches must therefore be parsed before any request is made.
		/// </summary>
		private TrustMivonoCertificatePolicy mTrustPolicy = new TrustMivonoCertificatePolicy();
		private bool mVerbose = false;

		// A fault from here will contain some large string of XML.
		// Currently strings can start with plain text or the XML.
		public const string kErrorMessageElement = "ErrorMessage";
		public const string kUsageMessageElement = "Usage";

		public const string kNoError = "0";
		public const string kDefaultErrorCode = "-1";
		public const string kUsageErrorCode = "-2";
		public const string kFindUserPackCommand = "FindUserPack";
		public const string kDefaultServiceURL = "https://routing.example/";
		public const string kTestUserPortalURL = "http://203.0.113.10:8020/";
		/// <summary>
		/// Response header read on a 500 reply to recover the service's own error code.
		/// </summary>
		public const string kResultCodeHeader = "X-ZSI-Result";

		/// The main entry point for the application.
		[STAThread]
		static void Main(string[] args)
		{
			HelperApp app = new HelperApp();
			app.Run(args);
		}

		// Main Run operation
		public void Run(string[] args)
		{
			// General pattern here is to process commands with args, and wrap
			// up and standardize the output (usually as XML)
			// Catch any exceptions and stuff them down stdout.
			try
			{
				// If there are no params provided, display the usage
				if(args == null || args.Length < 1)
				{
                    Console.WriteLine("");
					Console.WriteLine("");
					Console.WriteLine(Usage());
                    Console.WriteLine("");
					Console.WriteLine("");
					return;
				}

				// Process additional parameters
				args = ExtractParameters(args);

				// Read the type of operation from command-line args
				// Perform the chosen operation
				string command = args[0];
				if(command.ToLower() == kFindUserPackCommand.ToLower())
				{
					// Positional layout after switches are removed is [0] command, [1] device ID,
					// [2] skipped, [3] security, [4] optional service base. Slot 2 matches the
					// '{ignored}' slot in Usage. Missing slots become null, and FindUserPack
					// rejects a null device ID or security.
					string deviceID = args.Length > 1 ? args[1] : null;
					string security = args.Length > 3 ? args[3] : null;
					string serviceBase = args.Length > 4 ? args[4] : null;
					FindUserPack(deviceID, security, serviceBase);
				}
				else
				{
					// Caught below and reported with code -1 together with the usage text.
					throw new Exception("Unrecognized command: '" + command + "'");
				}
			}
			catch(MivonoServiceException zse)
			{
				DEBUG(zse, "An service error occurred while processing this request");
				// The header's code, not -1, becomes the Result code, so callers can branch on the
				// service's own errors.
				WriteOutput(zse.ErrorCode, kErrorMessageElement, zse.ToString(), true);
			}
			catch(Exception ex)
			{
				// Inform the user of the exception...
				DEBUG(ex, "An exception was thrown while processing this request");
				System.Text.StringBuilder allMessages = new StringBuilder();
				// Walks the InnerException chain so nested causes are reported. Messages are
				// joined with no separator, e.g. 'System.Exception:
				// ASystem.InvalidOperationException: B'.
				while(ex != null)
				{
					allMessages.AppendFormat("{0}: {1}", ex.GetType().ToString(), ex.Message);
					ex = ex.InnerException;
				}
				WriteOutput(kDefaultErrorCode, kErrorMessageElement, allMessages.ToString(), true);
			}
		}


		// Recognized parameters start with '-'
		// Return the remainder of the parameter list, assuming that
		// those remaining parameters don't start with '-'.
		private string[] ExtractParameters(string[] parameters)
		{
			ArrayList remainders = new ArrayList();
			for(int i = 0; i < parameters.Length; i++)
			{
				string param = parameters[i];
				// Any argument not starting with '-' passes through unchanged and keeps its
				// relative order, so the indexes used in Run count only non-switch arguments. For
				// example, '-v FindUserPack dev x true' becomes FindUserPack, dev, x, true.
				if(!param.StartsWith("-"))
				{
					remainders.Add(param);
					continue;
				}

				// Switch names are matched exactly and case-sensitively after the dash, so '-V' is
				// not treated as verbose and falls through as a positional argument.
				string extractedValue = param.Substring(1);
				switch(extractedValue)
				{
					// Verbose
					case "v":
						mVerbose = true;
						break;

					// Invalid Certificate
					case "i":
						mTrustPolicy.IgnoreCertificateErrors = true;
						break;

					default:
						// Debugging Key
						if(extractedValue.StartsWith("k"))
						{
							// For '-k3' the character after 'k' is '3', so index becomes 2. Only
							// that first character is range-checked before int.Parse reads the
							// whole remainder, so '-k12' yields 11 and then meets the CertCount
							// bound.
							char nextChar = extractedValue[1];
							if(nextChar < '1' || nextChar > '9')
								throw new Exception("Debugging Key index parameter must be 1 through 9 - k1, k2, etc");

							int index = int.Parse(extractedValue.Substring(1)) - 1;
							if(index > mTrustPolicy.CertCount)
								throw new Exception("Debugging Key index is too large.  Max value is " + mTrustPolicy.CertCount);
							mTrustPolicy.DebugCertIndex = index;
						}
						else
						{
							// Don't recognize it - send it back to the caller as a parameter
							remainders.Add(param);
						}

						break;
				}

			}
			
			return (string[])remainders.ToArray(typeof(string));
		}



		// Find the user's pack directory from the device ID and security flag.
		// Uses the default service location, or may be supplied with an optional
		// parameter to override this for testing purposes.
		private void FindUserPack(string deviceID, string security, string serviceBase)
		{
			// Missing or empty inputs are reported through a NullReferenceException carrying a
			// message, which Run turns into code -1 output.
			if(deviceID == null || deviceID.Length == 0)
				throw new NullReferenceException("FindUserPack requires a 'deviceID' parameter!");
			if(security == null || security.Length == 0)
				throw new NullReferenceException("FindUserPack requires a 'security' parameter!");

			bool https = true;
			// Any security value beginning with 'f' or 'F', such as 'false', selects non-secure.
			// Every other non-empty value, including 'no', keeps https true.
			if(security.ToLower().StartsWith("f"))
				https = false;

			if(serviceBase == null || serviceBase.Length == 0)
				serviceBase = kDefaultServiceURL;
			if(!serviceBase.EndsWith("/"))
				serviceBase += "/";

			DEBUG("************************************");
			DEBUG("FindUserPack parameters:");
			DEBUG("    DeviceID: {0}", deviceID);
			DEBUG("    Security: {0}", https.ToString().ToLower());
			DEBUG("    Service:  {0}", serviceBase);
			DEBUG("************************************");
			// The percent-encoded equals signs make this value decode to 'v=2,d=' followed by the
			// device ID. The device ID itself is inserted as given.
			string zInfo = "_zinfo=v%3D2,d%3D" + deviceID;

			// Sets a process-wide callback, so every later HTTPS request in this process,
			// including redirected hops, is judged by the trust policy through
			// ValidateMivonoServerCertificate.
			ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateMivonoServerCertificate);
			string url = serviceBase + "RouteUserPortal.ashx/?secure=" + https.ToString().ToLower() + "&" + zInfo;

			// Follow redirects, up to a limited number of hops
			try
			{
				// At most five requests are made. If the fifth still redirects, the loop ends
				// without following its Location, so url holds the last requested address.
				for (int i = 0; i < 5; i++)
				{
					DEBUG("Making request to: {0}", url);

					// Create a new 'HttpWebRequest' object from the above constructor: 
					HttpWebRequest httpReq = (HttpWebRequest)WebRequest.Create(url);
					// Automatic redirects are off so that the loop sees each 301–303 reply itself
					// and can log and record its Location.
					httpReq.AllowAutoRedirect = false;

					// getting the url handles the http fetch
					HttpWebResponse response = (HttpWebResponse)httpReq.GetResponse();
					DEBUG("Server Response: {0} {1}", (int)response.StatusCode, response.StatusCode.ToString());
					// Redirect defined at http://www.ietf.org/rfc/rfc2616.txt, sections 10.3.2, 10.3.3 and 10.3.8
					if((int)response.StatusCode >= 301 &&
						(int)response.StatusCode <= 303)
					{
						string redirectURL = response.GetResponseHeader("Location");
						if(redirectURL != null && redirectURL.Length > 0)
						{
							url = redirectURL;
							continue;
						}
					}
					break;
				}
			}
			catch(WebException wex)
			{
				DEBUG("The request did not complete normally");
				// GetResponse throws WebException for error statuses. Here 404 and 403 are treated
				// as normal completion, and the URL that produced them is still written out as the
				// result.
				if(wex.Response != null)
				{
					HttpStatusCode statusCode = ((HttpWebResponse)wex.Response).StatusCode;
					DEBUG("Status Code: {0} {1}", (int)statusCode, statusCode.ToString());
					switch(statusCode)
					{
						case HttpStatusCode.NotFound:
							DEBUG("That status code was expected - don't worry about it");
							break;
						case HttpStatusCode.Forbidden:
							DEBUG("That status code was expected - don't worry about it");
							break;

							// The error message was returned in an HTML body, however
							// the real Mivono codes are in the header of the response.
						case HttpStatusCode.InternalServerError:
							DEBUG("Server error - checking for ZSI error code...");
							
							HttpWebResponse httpResponse = ((HttpWebResponse)wex.Response);
							if(httpResponse != null)
							{
								// A 500 carrying the result header becomes a service exception, so
								// Run prints the header value as the Result code. Without the
								// header, the original WebException is rethrown and reported as
								// -1.
								string zsiCodeStr = httpResponse.GetResponseHeader(kResultCodeHeader);
								if(zsiCodeStr != null)
								{
									DEBUG("Received service error code: " + zsiCodeStr);
									throw new MivonoServiceException(zsiCodeStr);
								}
							}
							DEBUG("Generic 500 error from server...");
							throw;

						default:
							DEBUG("This status code was NOT expected - time to die...");
							throw;
					}
				}
				else
				{
					DEBUG("The exception didn't include a response object :(");
					throw;
				}
			}

			DEBUG("Final URL, before adjustments: {0}", url);

			// Strip-off any request parameters, since we'll suply them on the end when we actually use this URL
			int query = url.IndexOf("?");
			if(query > 0)
				url = url.Substring(0, query);

			DEBUG("Final URL: {0}", url);
			WriteOutput(kNoError, "BaseUrl", url, false);
		}


		// This is a callback from the network code, when we submit an HTTPS request.
		// This gives us an opportunity to 'take control' of what is happening and
		// dictate our own terms.
		public bool ValidateMivonoServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
		{
			// Delegates the accept-or-reject decision to the shared trust policy, whose settings
			// come from the -i and -k switches.
			return mTrustPolicy.CheckValidationResult(certificate, chain, sslPolicyErrors);
		}

		private string Usage()
		{
			System.Text.StringBuilder usage = new StringBuilder();
			usage.AppendFormat("    Usage:\r\n\r\n");
			// AppendFormat treats braces as placeholders, so '{{ignored}}' prints as '{ignored}'.
			usage.AppendFormat("      ServiceAccessHelper.exe FindUserPack DeviceID {{ignored}} security [ServiceBaseUrl]");
			return usage.ToString();
		}

		// Write the results to stdout as a properly-parsable XML front-end to calling ZSI
		private void WriteOutput(string code, string elementName, string content, bool includeUsage)
		{
			string usage = "";
			if(includeUsage)
				usage = String.Format("\t<{0}>\r\n\t<![CDATA[\r\n{1}\t]]>\r\n\t</{0}>\r\n", kUsageMessageElement, Usage());

			string str = string.Format("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<ServiceInfo>\r\n\t<Result code=\"{0}\" />\r\n\t<{1}>{2}</{1}>\r\n{3}</ServiceInfo>", 
				code,
				elementName,
				content,
				usage);
			Console.WriteLine(str);
		}

		// DEBUG! Write to the console if verbose is enabled on the command line
		private void DEBUG(string format, params object[] args)
		{
			// Verbose lines share stdout with the XML result, so with -v the DEBUG text precedes
			// the XML document and callers must skip it.
			if(!mVerbose)
				return;
			Console.WriteLine("DEBUG: " + String.Format(format, args));
		}

		// DEBUG output that also includes the exception message and call stack
		private void DEBUG(Exception ex, string format, params object[] args)
		{
			if(!mVerbose)
				return;

			Console.WriteLine("============================================");
			Console.WriteLine("EXCEPTION: {0}", ex.Message);
			Console.WriteLine("Type:      {0}", ex.GetType().ToString());
			Console.WriteLine("Context:   " + String.Format(format, args));
			Console.WriteLine("STACK TRACE");
			Console.WriteLine(ex.StackTrace);
			Console.WriteLine("============================================");
		}

	}


	// Exceptions here are thrown with Mivono-defined codes (such as 403 - Forbidden
	// instead of just dumping a message back to the caller.  Benefit is that handling
	// is consistent with the rest of Mivono, instead of having every error be a message.
	public class MivonoServiceException : Exception
	{
		private string mErrorCode;
		/// <summary>
		/// Carries only a code string, taken unchanged from the result header. For example, '42' is
		/// rendered by ToString as 'A service error has occurred: 42'.
		/// </summary>
		public MivonoServiceException(string code)
		{
			mErrorCode = code;
		}

		public override string ToString()
		{
			return "A service error has occurred: " + mErrorCode;
		}

		public string ErrorCode { get { return mErrorCode; } }
	}

}
