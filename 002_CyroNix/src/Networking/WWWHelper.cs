/*
 * Wraps a UnityWebRequest, started as soon as the object is built, in an IEnumerator so a
 * coroutine can yield it until it ends. Each MoveNext calls CheckIsDone, which first classifies
 * errors through CheckError and then copies the body text and bytes once the request is done. The
 * result, progress and error properties are only meaningful after enumeration ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.Networking;
using MongoDB.Bson;
using UnityEngine;

namespace CyroNix.Networking
{
	public class WWWHelper : IEnumerator
	{
		private string stringResult = string.Empty;
		private BsonDocument bsonResult;
		private bool isError = false;
		private ApplicationErrorCode errorCode = ApplicationErrorCode.NoError;
		private string errorMessage = string.Empty;
		private bool isDone = false;
		private ulong bytesDownloaded = 0;
		private float downloadProgress = 0.0f;
		private byte[] byteResult;
		private UnityWebRequest webRequest;
		public object Current
		{
			get {return webRequest;}
		}
		public WWWHelper(string url)
		{
			webRequest = UnityWebRequest.Get(url);
			webRequest.SendWebRequest();
		}
		public WWWHelper(string url, WWWForm formData)
		{
			webRequest = UnityWebRequest.Post(url, formData);
			webRequest.SendWebRequest();
		}
		public BsonDocument BSONResult
		{
			get
			{
				// Parses stringResult as JSON on every access, so an empty or non-JSON body throws
				// here.
				bsonResult = MongoDB.Bson.Serialization.BsonSerializer.Deserialize<BsonDocument>(stringResult);
				return bsonResult;
			}
		}
		public string StringResult
		{
			get{return stringResult;}
		}
		public string ErrorMessage {get{return errorMessage;}}
		public bool IsError {get{return isError;}}
		public ApplicationErrorCode ErrorCode {get{return errorCode;}}
		public bool IsDone {get{return isDone;}}
		public ulong BytesDownloaded {get{return bytesDownloaded;}}
		public float DownloadProgress {get{return downloadProgress;}}
		public byte[] ByteResult{get{return byteResult;}}
		private bool CheckIsDone()
		{
			// After Dispose the request is null, and this reports done without touching it.
			if(webRequest == null)
				return true;
			CheckError();
			if(webRequest.isDone && !isError)
			{
				SetResult();
				isDone = true;
				return true;
			}
			return false;
		}
		/// <summary>
		/// A transport error (no response, responseCode 0) maps to NoInternetConnection. Otherwise
		/// 404, 500 and other codes above 400 are treated as errors.
		/// </summary>
		private void CheckError()
		{
			if(webRequest.error != null && webRequest.responseCode == 0)
			{
				isError = true;
				errorMessage = webRequest.error;
				errorCode = ApplicationErrorCode.NoInternetConnection;
			}
			if(!isError)
			{
				switch(webRequest.responseCode)
				{
					case 404:
						errorMessage = "404 File Not Found";
						errorCode = ApplicationErrorCode.FileNotFound;
						isError = true;
						break;	
					case 500:
						errorMessage = "Internal Server Error";
						errorCode = ApplicationErrorCode.InternalServerError;
						isError = true;
						break;	
					default:
						// Example: a 403 response sets errorMessage to "403" and errorCode to
						// InternalServerError; a code of exactly 400 does not pass this test.
						if(webRequest.responseCode > 400)
						{
							errorMessage = "" + webRequest.responseCode;
							errorCode = ApplicationErrorCode.InternalServerError;
							isError = true;
						}
						break;
				}
			}
			// An error ends enumeration too, so MoveNext returns false without a result being
			// copied.
			if(isError)
				isDone = true;
		}
		// PARENT CLASS
		
		public void Dispose()
		{
			webRequest.Dispose();
			webRequest = null;
		}
		private void SetResult()
		{
			stringResult = webRequest.downloadHandler.text;
			byteResult = webRequest.downloadHandler.data;
		}
		public bool MoveNext()
		{
			CheckIsDone();
			// Progress is updated only while the request is running without error.
			if(webRequest != null && !webRequest.isDone && string.IsNullOrEmpty(webRequest.error))
			{
				bytesDownloaded = webRequest.downloadedBytes;
				downloadProgress = webRequest.downloadProgress;
			}
			return !isDone;
		}
		public void Reset(){}
	}
	public class CertificateHandlerBypass : CertificateHandler 
	{
		public CertificateHandlerBypass()
		{

		}
        /// <summary>
        /// Accepts the server certificate only when an X509Chain can be built for it with default
        /// settings; data that cannot be parsed as a certificate is rejected.
        /// </summary>
        protected override bool ValidateCertificate(byte[] certificateData)
        {
			try
			{
				X509Certificate2 certificate = new X509Certificate2(certificateData);
				X509Chain chain = new X509Chain();
				return chain.Build(certificate);
			}
			catch(CryptographicException)
			{
				return false;
			}
        }
    }
}
