/*
 * Uploads a local file to a server endpoint as a multipart/form-data POST and reports the outcome
 * in an HTTPBinaryUploadResult. TryGetUploadEndpoint turns a server URL into the endpoint string
 * that Upload takes. TrySplitTargetFile turns a "dir/file" path into the directory and file name
 * strings that Upload takes. Upload writes the target fields, an optional overwrite flag and the
 * raw file bytes between per-request boundaries, then reads the reply. Success needs both a 200 or
 * 201 status and a "status=ok;" marker in the body. The three public methods report failure
 * through a false return and an error text, not by throwing.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace STSPHP {
    /// <summary>
    /// StatusCode stays 0 when no HTTP response was received at all; Error is set only on the
    /// failure paths and stays null on success.
    /// </summary>
    public sealed class HTTPBinaryUploadResult {
        public int StatusCode;
        public string Response;
        public string Error;
    }

    public static class HTTPBinaryUpload {
        private const string UploadEndpointFile="upload_binary.php";
        /// <summary>
        /// A GUID in "N" form is appended to this per request, so each upload gets its own
        /// boundary.
        /// </summary>
        private const string kBoundaryPrefix="----------------CodeBitch";

        public static bool TryGetUploadEndpoint(string stsUrl,out string endpoint,out string error) {
            endpoint=null;
            error=null;

            Uri uri;
            if(string.IsNullOrWhiteSpace(stsUrl)||!Uri.TryCreate(stsUrl,UriKind.Absolute,out uri)||(uri.Scheme!=Uri.UriSchemeHttp&&uri.Scheme!=Uri.UriSchemeHttps)) {
                error="HTTPUpload: A valid HTTP(S) server URL is required";
                return false;
            }

            string path=uri.AbsolutePath;
            // The URL already names the upload script, so the path is kept and only the query and
            // fragment are removed.
            if(path.EndsWith("/"+UploadEndpointFile,StringComparison.OrdinalIgnoreCase)) {
                endpoint=new UriBuilder(uri) { Query="",Fragment="" }.Uri.AbsoluteUri;
                return true;
            }

            UriBuilder builder=new UriBuilder(uri);
            // Only the trailing script name is replaced, so the upload script is addressed in the
            // same directory as stsx.php.
            if(path.EndsWith("/stsx.php",StringComparison.OrdinalIgnoreCase))
                builder.Path=path.Substring(0,path.Length-"stsx.php".Length)+UploadEndpointFile;
            else
                builder.Path=path.TrimEnd('/')+"/"+UploadEndpointFile;

            builder.Query="";
            builder.Fragment="";
            endpoint=builder.Uri.AbsoluteUri;
            return true;
        }

        /// <summary>
        /// Backslashes become slashes and the split happens at the last slash, so "a\b\c.bin"
        /// yields target "a/b" and file name "c.bin".
        /// </summary>
        public static bool TrySplitTargetFile(string targetfile,out string target,out string targetfilename,out string error) {
            target=null;
            targetfilename=null;
            error=null;

            if(string.IsNullOrWhiteSpace(targetfile)) {
                error="HTTPUpload: Target file is required";
                return false;
            }

            string normalized=targetfile.Replace('\\','/');
            int separator=normalized.LastIndexOf('/');
            // A separator of -1 means a bare file name and 0 means nothing before a leading slash.
            // A separator at the last position would leave an empty file name.
            if(separator<=0||separator==normalized.Length-1) {
                error="HTTPUpload: Target must contain a relative directory and file name";
                return false;
            }

            target=normalized.Substring(0,separator);
            targetfilename=normalized.Substring(separator+1);
            if(!IsValidTarget(target)) {
                error="HTTPUpload: Target directory is invalid";
                return false;
            }
            if(!IsValidFilename(targetfilename)) {
                error="HTTPUpload: Target file name is invalid";
                return false;
            }
            return true;
        }

        /// <summary>
        /// The key and the source file are checked before any network work. Form parts are written
        /// in this order: target, targetfilename, overwrite (only when true), file, closing
        /// boundary.
        /// </summary>
        public static bool Upload(string endpoint,string uploadKey,string target,string targetfilename,string localfile,bool overwrite,out HTTPBinaryUploadResult result) {
            result=new HTTPBinaryUploadResult();

            if(string.IsNullOrWhiteSpace(uploadKey)) {
                result.Error="HTTPUpload: Upload key is required";
                return false;
            }
            if(!File.Exists(localfile)) {
                result.Error="HTTPUpload: Source file does not exist '"+localfile+"'";
                return false;
            }

            string boundary=kBoundaryPrefix+Guid.NewGuid().ToString("N");
            try {
                HttpWebRequest request=(HttpWebRequest)WebRequest.Create(endpoint);
                request.Method="POST";
                request.ContentType="multipart/form-data; boundary="+boundary;
                // Both limits are 60000 ms (60 seconds): one for obtaining the stream and
                // response, one for each read or write on them.
                request.Timeout=60000;
                request.ReadWriteTimeout=60000;
                request.Headers.Add("X-Upload-Key",uploadKey);

                // Disposing the request stream completes the body before GetResponse is called.
                using(Stream stream=request.GetRequestStream()) {
                    WriteField(stream,boundary,"target",target);
                    WriteField(stream,boundary,"targetfilename",targetfilename);
                    if(overwrite)
                        WriteField(stream,boundary,"overwrite","1");
                    WriteFile(stream,boundary,localfile);
                    // The closing delimiter is the boundary with a trailing "--", which ends the
                    // multipart body.
                    WriteText(stream,"--"+boundary+"--\r\n");
                }

                using(HttpWebResponse response=(HttpWebResponse)request.GetResponse()) {
                    result.StatusCode=(int)response.StatusCode;
                    result.Response=ReadResponse(response);
                }
            }
            catch(WebException ex) {
                // Non-success statuses arrive as a WebException that can still carry the server
                // response. Its body is read so that the error text can show the server's own
                // reply.
                HttpWebResponse response=ex.Response as HttpWebResponse;
                if(response!=null) {
                    using(response) {
                        result.StatusCode=(int)response.StatusCode;
                        result.Response=ReadResponse(response);
                    }
                    result.Error=BuildResponseError(result);
                }
                else {
                    result.Error="HTTPUpload: "+ex.Message;
                }
                return false;
            }
            catch(Exception ex) {
                result.Error="HTTPUpload: "+ex.Message;
                return false;
            }

            // Both conditions must hold. For example, a 200 reply with body "status=err;" still
            // fails, and its error text is built from that body.
            if((result.StatusCode==(int)HttpStatusCode.OK||result.StatusCode==(int)HttpStatusCode.Created)&&HasOkStatus(result.Response))
                return true;

            result.Error=BuildResponseError(result);
            return false;
        }

        /// <summary>
        /// Rejects empty or absolute paths and backslashes. Splitting also rejects empty segments
        /// (as in "a//b"), "." and "..", and any segment with a character that
        /// HasForbiddenResponseCharacter flags.
        /// </summary>
        private static bool IsValidTarget(string target) {
            if(string.IsNullOrEmpty(target)||target.StartsWith("/")||target.IndexOf('\\')>=0) return false;
            foreach(string portion in target.Split('/')) {
                if(string.IsNullOrEmpty(portion)||portion=="."||portion==".."||HasForbiddenResponseCharacter(portion))
                    return false;
            }
            return true;
        }

        private static bool IsValidFilename(string filename) {
            return !string.IsNullOrEmpty(filename)&&filename!="."&&filename!=".."&&filename.IndexOf('/')<0&&filename.IndexOf('\\')<0&&!HasForbiddenResponseCharacter(filename);
        }

        /// <summary>
        /// Flags ';', '=' and control characters. The first two are the separators of the
        /// "name=value;" text that HasOkStatus searches.
        /// </summary>
        private static bool HasForbiddenResponseCharacter(string value) {
            foreach(char c in value) {
                if(c==';'||c=='='||char.IsControl(c))
                    return true;
            }
            return false;
        }

        private static void WriteField(Stream stream,string boundary,string name,string value) {
            WriteText(stream,"--"+boundary+"\r\nContent-Disposition: form-data; name=\""+name+"\"\r\n\r\n"+value+"\r\n");
        }

        private static void WriteFile(Stream stream,string boundary,string localfile) {
            // Quote characters are removed so the name cannot close the quoted filename parameter
            // early.
            string filename=Path.GetFileName(localfile).Replace("\"","");
            WriteText(stream,"--"+boundary+"\r\nContent-Disposition: form-data; name=\"file\"; filename=\""+filename+"\"\r\nContent-Type: application/octet-stream\r\n\r\n");
            using(FileStream file=File.OpenRead(localfile))
                file.CopyTo(stream);
            // This CRLF ends the file part before the next boundary line.
            WriteText(stream,"\r\n");
        }

        private static void WriteText(Stream stream,string value) {
            // Multipart header text is encoded as UTF-8, while file contents are copied as raw
            // bytes by WriteFile.
            byte[] bytes=Encoding.UTF8.GetBytes(value);
            stream.Write(bytes,0,bytes.Length);
        }

        private static string ReadResponse(HttpWebResponse response) {
            using(StreamReader reader=new StreamReader(response.GetResponseStream(),Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static bool HasOkStatus(string response) {
            if(string.IsNullOrEmpty(response))
                return false;
            // A case-insensitive search anywhere in the body, so the marker need not start the
            // reply.
            return response.IndexOf("status=ok;", StringComparison.OrdinalIgnoreCase)>=0;
        }

        /// <summary>
        /// Precedence is the server body first, then an existing Error, then the bare status. For
        /// example, a 500 with an empty body gives "HTTPUpload failed with HTTP status 500".
        /// </summary>
        private static string BuildResponseError(HTTPBinaryUploadResult result) {
            if(!string.IsNullOrEmpty(result.Response))
                return "HTTPUpload failed: "+result.Response;
            if(!string.IsNullOrEmpty(result.Error))
                return result.Error;
            return "HTTPUpload failed with HTTP status "+result.StatusCode;
        }
    }
}
