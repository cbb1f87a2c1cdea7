/*
 * Decides whether a remote TLS certificate is accepted by checking that it chains up to one of a
 * fixed set of root certificates built into the class. The constructor decodes each Base64 root
 * string into mRootCerts, keeping the order of sRootCertificates. CheckValidationResult then
 * rejects a missing certificate or a name problem, picks either one root (DebugCertIndex) or every
 * root in order, and asks ChainsToRoot to build a fresh chain and compare its anchor with that
 * root. The two settings are plain fields read on every call, so changes apply to the next
 * validation.
 */
using System;

using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace ServiceAccessHelper
{
	public class TrustMivonoCertificatePolicy
	{
        #region Declarations

        /// <summary>
        /// Base64 root certificate that the constructor decodes into mRootCerts[0]. If this string
        /// is not valid Base64 or not a certificate, the constructor throws and no policy object
        /// can be created.
        /// </summary>
        const string sMivonoRootCertificate = "MIIC+zCCAmQCCQDN+M35kLQzXzANBgkqhkiG9w0BAQUFADCBwTELMAkGA1UEBhMCVVMxEzARBgNVBAgTCkNhbGlmb3JuaWExFjAUBgNVBAcTDU1vdW50YWluIFZpZXcxGDAWBgNVBAoTD1plcm1hdHQgU3lzdGVtczEcMBoGA1UECxMTU2VydmljZSBEZXZlbG9wbWVudDEfMB0GA1UEAxMWd3d3Lnplcm1hdHRzeXN0ZW1zLmNvbTEsMCoGCSqGSIb3DQEJARYdcG9zdG1hc3RlckB6ZXJtYXR0c3lzdGVtcy5jb20wHhcNMDUxMTIyMDExNTQ4WhcNMTUxMTIwMDExNTQ4WjCBwTELMAkGA1UEBhMCVVMxEzARBgNVBAgTCkNhbGlmb3JuaWExFjAUBgNVBAcTDU1vdW50YWluIFZpZXcxGDAWBgNVBAoTD1plcm1hdHQgU3lzdGVtczEcMBoGA1UECxMTU2VydmljZSBEZXZlbG9wbWVudDEfMB0GA1UEAxMWd3d3Lnplcm1hdHRzeXN0ZW1zLmNvbTEsMCoGCSqGSIb3DQEJARYdcG9zdG1hc3RlckB6ZXJtYXR0c3lzdGVtcy5jb20wgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAKEo3wPn33t7sQUBeZm+Sx+lSeFmTOdHvxT7wKAGFKn5BQQdop3KICN0l3yGOz3AQZMqqpA/IqQADak6R2EjiQn1xDx74M1pYb9pxejEB+s7ilaCDjyASdEeC8RDo468e0GGTmjJIMsGoQ9zWpzFm/eOuLKnQeYwAA1EV3EWIk8rAgMBAAEwDQYJKoZIhvcNAQEFBQADgYEAJ0UzmNSwTQkOJvHFdIQbWSDrxXZRgnbZY2v2JJlmDcvoFO6uprpHi0FxJxAXAdjw+FagvaroV8M3oIpspMxLGTthZ8/GeYxTuLFf7xqs1yOYLBp8wRbFtBQUTGRBU8UMJaynS6yi7ljNPN4zh8XXFzTn5bf4v6tu34zuNwl3iZ4NCg0KPCFET0NUWVBFIGh0bWwgUFVCTElDICItLy9XM0MvL0RURCBYSFRNTCAxLjAgVHJhbnNpdGlvbmFsLy9FTiIgImh0dHA6Ly93d3cudzMub3JnL1RSL3hodG1sMS9EVEQveGh0bWwxLXRyYW5zaXRpb25hbC5kdGQiPg0KDQo8aHRtbCB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMTk5OS94aHRtbCIgPg0KPGhlYWQ+PHRpdGxlPg0KCVpTSSBTZXJ2aWNlIFV0aWxpdGllczogQ2VydGlmaWNhdGUgR2VuZXJhdGlvbiBFcnJvcg0KPC90aXRsZT48bGluayByZWw9InN0eWxlc2hlZXQiIHR5cGU9InRleHQvY3NzIiBtZWRpYT0ic2NyZWVuIiBocmVmPSIuLi9SZXNvdXJjZXMvc3R5bGVzLmNzcyIgLz4NCgk8c2NyaXB0IHNyYz0iLy9SZXNvdXJjZXMvY29tbW9uLmpzIiBsYW5ndWFnZT0iamF2YXNjcmlwdCI+PC9zY3JpcHQ+DQo8L2hlYWQ+DQo8Ym9keT4NCjx0YWJsZSBjZWxscGFkZGluZz0iMCIgY2VsbHNwYWNpbmc9IjAiIGJvcmRlcj0iMCIgaWQ9IndyYXAiPg0KCTx0cj4NCgkJPHRkPg0KCQkJPGRpdiBpZD0idGl0bGUiPg0KCQkJCTxoMT4NCgkJCQkJPHNwYW4gaWQ9ImN0bDAwX01hc3RlclRpdGxlIj5DZXJ0aWZpY2F0ZSBHZW5lcmF0aW9uIEVycm9yPC9zcGFuPg0KCQkJCTwvaDE+DQoNCgkJCQk8aDI+DQoJCQkJCTxzcGFuIGlkPSJjdGwwMF9NZXNzYWdlTGFiZWwiIGNsYXNzPSJNYXN0ZXJNZXNzYWdlIj5Eb3dubG9hZCBFcnJvcjwvc3Bhbj4NCgkJCQk8L2gyPg0KCQkJCTxkaXYgaWQ9ImxvZ28iPiZuYnNwOzwvZGl2Pg0KCQkJPC9kaXY+DQoJCTwvdGQ+DQoJPC90cj4NCgk8dHI+CQ0KCQk8dGQgaWQ9Im5hdkNlbGwiPg0KCQkJPHVsIGlkPSJuYXYiPg0KCQkJCTxsaT48YSBocmVmPSIvRGVmYXVsdC5hc3B4Ij5Ib21lPC9hPjwvbGk+DQoJCQkJPGxpPjxhIGhyZWY9Ii9DZXJ0R2VuZXJhdG9yLyI+U2VydmVyIENlcnRpZmljYXRlczwvYT48L2xpPg0KCQkJCTxsaT48YSBocmVmPSIvRGV2aWNlSWRHZW5lcmF0b3IvIj5EZXZpY2UgSURzPC9hPjwvbGk+DQoJCQkJPGxpPjxhIGhyZWY9Ii9EQlV0aWxzLmFzcHgiPkRhdGFiYXNlIFNldHVwPC9hPjwvbGk+DQoJCQkJPGxpPjxhIGhyZWY9Ii9NaXNjVXRpbHMvIj5NaXNjLiBVdGlsczwvYT48L2xpPg0KCQkJPC91bD4NCgkJPC90ZD4NCgk8L3RyPg0KCTx0cj4NCgkJPHRkPg0KCQkJPGRpdj4NCgkJCQkNCgk8ZGl2IGlkPSJjb250ZW50Ij4NCgkNCgkJPGgzPkVycm9yIERldGFpbHM8L2gzPg0KCQk8cD4NCgkJQW4gZXJyb3Igb2NjdXJyZWQgd2hpbGUgYXR0ZW1wdGluZyB0byBkb3dubG9hZCB0aGUgcm9vdCBjZXJ0aWZpY2F0ZS4NCgkJDQoJCTwvcD4NCgkNCg0KCQk8ZGl2IGNsYXNzPSJjZW50ZXJlZCI+DQoJCQk8YnV0dG9uIGNsYXNzPSJidXR0b24gZGVmYXVsdCIgb25jbGljaz0iZG9jdW1lbnQubG9jYXRpb249J0RlZmF1bHQuYXNweCc7IHJldHVybiBmYWxzZTsiPkhvbWU8L2J1dHRvbj4NCgkJPC9kaXY+DQoJPC9kaXY+DQoNCgkJCTwvZGl2Pg0KCQk8L3RkPg0KCTwvdHI+DQo8L3RhYmxlPg0KPC9ib2R5Pg0KPC9odG1sPg0K";	
		/// <summary>
		/// Base64 root certificate that the constructor decodes into mRootCerts[1]. The same
		/// decoding rules apply as for index 0.
		/// </summary>
		const string sOblavanRootCertificate = "MIICpzCCAhACCQD+ruUgpG+8wTANBgkqhkiG9w0BAQUFADCBlzELMAkGA1UEBhMCVVMxEzARBgNVBAgTCkNhbGlmb3JuaWExFjAUBgNVBAcTDU1vdW50YWluIFZpZXcxGjAYBgNVBAoTEVppbmcgU3lzdGVtcyBJbmMuMQwwCgYDVQQLEwNPUFMxETAPBgNVBAMTCHppbmcubmV0MR4wHAYJKoZIhvcNAQkBFg9zdmNvcHNAemluZy5uZXQwHhcNMDYwNzAxMjExNjM3WhcNMTYwNjI4MjExNjM3WjCBlzELMAkGA1UEBhMCVVMxEzARBgNVBAgTCkNhbGlmb3JuaWExFjAUBgNVBAcTDU1vdW50YWluIFZpZXcxGjAYBgNVBAoTEVppbmcgU3lzdGVtcyBJbmMuMQwwCgYDVQQLEwNPUFMxETAPBgNVBAMTCHppbmcubmV0MR4wHAYJKoZIhvcNAQkBFg9zdmNvcHNAemluZy5uZXQwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAKyIad3kLqK9v33An0BAKZBMQnevKJPYzPb1LemlDj7L9/EMR4X83YHauZFZ2bU0ttZCbKh6NiGK1NSEXqTBm9qYBt9sOZ1FocHNakwatDV5GzDDFvhvdNpfyCgAZ9DTO6lqLihW6hioxciAmBGpX5EF3h08Ml2WUvKB+fRNDuAhAgMBAAEwDQYJKoZIhvcNAQEFBQADgYEAT+yOufRG8Lfi3yPiPm91XjzKst5zJSTaJGyRWeONRnPIRmrhbMxRjxW4RwDj2FAwLXD7jZ7ZMge/VlGGX3Tr7rSrnOUaB3XyWgb1BRUS2MwbhBq9peTP6eBr8VxgnozZTVWxYZeTef5D6snnk391RceoQkfIwKkOOL1oR7ZWdC0NCg0KPCFET0NUWVBFIGh0bWwgUFVCTElDICItLy9XM0MvL0RURCBYSFRNTCAxLjAgVHJhbnNpdGlvbmFsLy9FTiIgImh0dHA6Ly93d3cudzMub3JnL1RSL3hodG1sMS9EVEQveGh0bWwxLXRyYW5zaXRpb25hbC5kdGQiPg0KDQo8aHRtbCB4bWxucz0iaHR0cDovL3d3dy53My5vcmcvMTk5OS94aHRtbCIgPg0KPGhlYWQ+PHRpdGxlPg0KCVpTSSBTZXJ2aWNlIFV0aWxpdGllczogQ2VydGlmaWNhdGUgR2VuZXJhdGlvbiBFcnJvcg0KPC90aXRsZT48bGluayByZWw9InN0eWxlc2hlZXQiIHR5cGU9InRleHQvY3NzIiBtZWRpYT0ic2NyZWVuIiBocmVmPSIuLi9SZXNvdXJjZXMvc3R5bGVzLmNzcyIgLz4NCgk8c2NyaXB0IHNyYz0iL1V0aWxpdHlTZXJ2aWNlL1Jlc291cmNlcy9jb21tb24uanMiIGxhbmd1YWdlPSJqYXZhc2NyaXB0Ij48L3NjcmlwdD4NCjwvaGVhZD4NCjxib2R5Pg0KPHRhYmxlIGNlbGxwYWRkaW5nPSIwIiBjZWxsc3BhY2luZz0iMCIgYm9yZGVyPSIwIiBpZD0id3JhcCI+DQoJPHRyPg0KCQk8dGQ+DQoJCQk8ZGl2IGlkPSJ0aXRsZSI+DQoJCQkJPGgxPg0KCQkJCQk8c3BhbiBpZD0iY3RsMDBfTWFzdGVyVGl0bGUiPkNlcnRpZmljYXRlIEdlbmVyYXRpb24gRXJyb3I8L3NwYW4+DQoJCQkJPC9oMT4NCg0KCQkJCTxoMj4NCgkJCQkJPHNwYW4gaWQ9ImN0bDAwX01lc3NhZ2VMYWJlbCIgY2xhc3M9Ik1hc3Rlck1lc3NhZ2UiPkRvd25sb2FkIEVycm9yPC9zcGFuPg0KCQkJCTwvaDI+DQoJCQkJPGRpdiBpZD0ibG9nbyI+Jm5ic3A7PC9kaXY+DQoJCQk8L2Rpdj4NCgkJPC90ZD4NCgk8L3RyPg0KCTx0cj4JDQoJCTx0ZCBpZD0ibmF2Q2VsbCI+DQoJCQk8dWwgaWQ9Im5hdiI+DQoJCQkJPGxpPjxhIGhyZWY9Ii9VdGlsaXR5U2VydmljZS9EZWZhdWx0LmFzcHgiPkhvbWU8L2E+PC9saT4NCgkJCQk8bGk+PGEgaHJlZj0iL1V0aWxpdHlTZXJ2aWNlL0RldktleXMvRGVmYXVsdC5hc3B4Ij5EZXZLZXkgTWFuYWdlcjwvYT48L2xpPg0KCQkJCTxsaT48YSBocmVmPSIvVXRpbGl0eVNlcnZpY2UvQ2VydEdlbmVyYXRvci9EZWZhdWx0LmFzcHgiPlNlcnZlciBDZXJ0aWZpY2F0ZXM8L2E+PC9saT4NCgkJCQk8bGk+PGEgaHJlZj0iL1V0aWxpdHlTZXJ2aWNlL0RldmljZUlkR2VuZXJhdG9yL0RlZmF1bHQuYXNweCI+RGV2aWNlIElEczwvYT48L2xpPg0KCQkJCTxsaT48YSBocmVmPSIvVXRpbGl0eVNlcnZpY2UvTWlzY1V0aWxzL0RlZmF1bHQuYXNweCI+TWlzYy4gVXRpbHM8L2E+PC9saT4NCgkJCTwvdWw+DQoJCTwvdGQ+DQoJPC90cj4NCgk8dHI+DQoJCTx0ZD4NCgkJCTxkaXY+DQoJCQkJDQoJPGRpdiBpZD0iY29udGVudCI+DQoJDQoJCTxoMz5FcnJvciBEZXRhaWxzPC9oMz4NCgkJPHA+DQoJCUFuIGVycm9yIG9jY3VycmVkIHdoaWxlIGF0dGVtcHRpbmcgdG8gZG93bmxvYWQgdGhlIHJvb3QgY2VydGlmaWNhdGUuDQoJCQ0KCQk8L3A+DQoJDQoNCgkJPGRpdiBjbGFzcz0iY2VudGVyZWQiPg0KCQkJPGJ1dHRvbiBjbGFzcz0iYnV0dG9uIGRlZmF1bHQiIG9uY2xpY2s9ImRvY3VtZW50LmxvY2F0aW9uPSdEZWZhdWx0LmFzcHgnOyByZXR1cm4gZmFsc2U7Ij5Ib21lPC9idXR0b24+DQoJCTwvZGl2Pg0KCTwvZGl2Pg0KDQoJCQk8L2Rpdj4NCgkJPC90ZD4NCgk8L3RyPg0KPC90YWJsZT4NCjwvYm9keT4NCjwvaHRtbD4NCg==";

		/// <summary>
		/// Order sets the DebugCertIndex numbering: index 0 is sMivonoRootCertificate and index 1
		/// is sOblavanRootCertificate. Reordering changes which root an index selects.
		/// </summary>
		private static string[] sRootCertificates = { sMivonoRootCertificate, sOblavanRootCertificate };
		

		/// <summary>
		/// Filled once in the constructor with the same length and order as sRootCertificates, so
		/// it is never null after construction. DebugCertIndex indexes into it and CertCount
		/// reports its length.
		/// </summary>
		X509Certificate[]	mRootCerts			= null;
		/// <summary>
		/// When true, CheckValidationResult returns true before any check, even for a null
		/// certificate.
		/// </summary>
		bool				mIgnoreCertificateErrors = false;
		/// <summary>
		/// The value -1 (or any negative value) means every root is tried. A value of 0 or more is
		/// used directly as an index into mRootCerts, so it must be below CertCount, or the lookup
		/// throws IndexOutOfRangeException.
		/// </summary>
		int					mDebugCertIndex		= -1;

        #endregion

        #region Constructors

        /// <summary>
        /// Remote Certification Certificate Validation policy constructor
        /// </summary>
        public TrustMivonoCertificatePolicy()
		{
			//Build the cert arrays
			mRootCerts = new X509Certificate[sRootCertificates.Length];
			// Index i of the string table becomes index i of mRootCerts, which keeps the
			// DebugCertIndex numbering.
			for( int i=0; i<sRootCertificates.Length; i++ )
			{
				string certString = sRootCertificates[ i ];
				mRootCerts[ i ]	  = InflateCertificate( certString );
			}
		} //TrustMivonoCertificatePolicy
			
		#endregion

		#region Public Methods
		
		/// <summary>
		/// Validate any incoming certificate against the root certificates
		/// </summary>
		public bool CheckValidationResult( X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors )
		{
			//If Policy is set to OK, then we are done.
			if ( mIgnoreCertificateErrors == true )
				return true;

			//A certificate must be present and must match the host name
			if ( certificate == null )
				return false;
			// Only a name mismatch or a missing certificate rejects the certificate at this point.
			// For example, sslPolicyErrors equal to RemoteCertificateChainErrors alone passes this
			// test, and the outcome is then decided by ChainsToRoot against the built-in roots.
			if ( ( sslPolicyErrors & ( SslPolicyErrors.RemoteCertificateNameMismatch | SslPolicyErrors.RemoteCertificateNotAvailable ) ) != 0 )
				return false;

			//If we are trying to match to onlt one policy, just do that
			if ( mDebugCertIndex >= 0 )
			{
				// Single-root mode: if the certificate does not chain to this root, control falls
				// through to return false and no other root is tried.
				X509Certificate rootCert = mRootCerts[ mDebugCertIndex ];
				if ( ChainsToRoot( certificate, rootCert ) )
						return true;
			}
			//otherwise compare certificate to all policies
			else
			{
				// The first root that matches returns true. The order changes only how many chains
				// are built, not the result.
				foreach( X509Certificate rootCert in mRootCerts )
					if ( ChainsToRoot( certificate, rootCert ) )
						return true;
			}

			//otherwise fail
			return false;

		} //CheckValidationResult

		#endregion

		#region Accessors and Mutators

		/// <summary>
		/// Whether or not to accept ANY certification
		/// </summary>
		public bool IgnoreCertificateErrors
		{
			get { return mIgnoreCertificateErrors; }
			// Read on each CheckValidationResult call, so setting it applies to later validations
			// without rebuilding the policy.
			set { mIgnoreCertificateErrors = value; }
		}//IgnoreCertificateErrors

		/// <summary>
		/// debug var for only attempting to match against 1 cert policy
		/// </summary>
		public int DebugCertIndex
		{
			get { return mDebugCertIndex; }
			// No range check is made here. The value is only checked where CheckValidationResult
			// uses it as an array index.
			set { mDebugCertIndex = value; }
		}//DebugCertIndex

		/// <summary>
		/// The number of root certificates
		/// </summary>
		public int CertCount
		{
			// Equal to the number of entries in sRootCertificates, since the constructor sizes
			// mRootCerts from that table. It is the exclusive upper bound for DebugCertIndex.
			get { return mRootCerts.Length; }
		}//CertCount

		#endregion

		#region Private Methods

		/// <summary>
		/// Build a certificate from the Base64 encoded string;
		/// </summary>
		private X509Certificate InflateCertificate( string certString )
		{
			// Throws FormatException when the string is not valid Base64.
			Byte[] certificateBytes = Convert.FromBase64String( certString );
			// Builds the certificate from the decoded bytes; bytes that do not form a certificate
			// make this constructor throw.
			X509Certificate cert = new X509Certificate( certificateBytes );
			return cert;
		}//InflateCertificate

		/// <summary>
		/// Build the certificate chain and check that it is signed up to the given root certificate
		/// </summary>
		private static bool ChainsToRoot( X509Certificate certificate, X509Certificate rootCert )
		{
			// Converted to X509Certificate2 so it can be added to the chain's ExtraStore and give
			// a Thumbprint for the final comparison.
			X509Certificate2 root = new X509Certificate2( rootCert );
			X509Chain rootChain = new X509Chain();
			// Revocation is not checked, so building the chain needs no revocation lookups and
			// cannot fail because of them.
			rootChain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
			// Lets Build succeed when the chain ends in a root that the machine store does not
			// trust, as the built-in roots may not be installed. The thumbprint test below is what
			// ties the result to the chosen root.
			rootChain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
			// Gives the chain builder the chosen root as a candidate issuer, so a server
			// certificate signed by it can be linked to it.
			rootChain.ChainPolicy.ExtraStore.Add( root );
			// Build still returns false for problems the flags do not allow, such as an expired
			// certificate or a signature that does not verify.
			if ( !rootChain.Build( new X509Certificate2( certificate ) ) )
				return false;
			// Guards the index below: the last element is read as count minus one.
			if ( rootChain.ChainElements.Count == 0 )
				return false;
			// The last chain element is the anchor at the top of the built chain.
			X509Certificate2 anchor = rootChain.ChainElements[ rootChain.ChainElements.Count - 1 ].Certificate;
			// Build can succeed while ending at a different root, for example one from the machine
			// store, so the thumbprints must match. For example, a chain anchored at another
			// trusted root gives a different thumbprint and returns false.
			return anchor.Thumbprint == root.Thumbprint;
		}//ChainsToRoot

		#endregion
	} //TrustMivonoCertificatePolicy
} //namespace ServiceAccessHelper
