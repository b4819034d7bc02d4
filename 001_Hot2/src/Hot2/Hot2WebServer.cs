/*
 * Builds presigned S3 GET URLs using AWS4-HMAC-SHA256 query-string signing. Each public Get*Url
 * method sets file_path, which is URL-encoded through Hot2HttpHelpers, then calls Get2Url. Get2Url
 * fixes the timestamp, hashes the canonical request, derives the signing key from the secret,
 * date, region and service, signs the string to sign, and assembles the query string. Bucket and
 * region names are read from Hot2ConfigTool on every access, and the hash and signature sit in
 * fields of the shared singleton between steps. A URL stays valid for expires_time seconds after
 * the signed time.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace Hot2
{
    // 网站根地址
    // 获取的文件名称 = 根地址 + /${0} + 版本名 + /${1}
    // 平台子文件夹名 ${0} : "Android 或 Ios"
    // 版本文件夹名${1} : "1.0.2 或 1.0.3 或 1.0.4"
    public class Hot2WebServer : Hot2Singleton<Hot2WebServer>
    {
        private string bucket_name { get { return Hot2ConfigTool.GetWebConfig2Key("云服务项目名"); } }
        /// <summary>
        /// Virtual-hosted style host, bucket.s3.region.amazonaws.com; canonical_request repeats
        /// this expression, so the two must change together.
        /// </summary>
        private string host { get { return bucket_name + "." + service_name + "." + region_name + ".amazonaws.com"; } }
        private string region_name { get { return Hot2ConfigTool.GetWebConfig2Key("云服务地区名"); }  }
        // 网站加密配置
        private string ISO8601BasicFormat = "yyyyMMddTHHmmssZ";
        private string DateStringFormat = "yyyyMMdd";
        private string aws4_request = "aws4_request";
        private string encryption_method = "AWS4-HMAC-SHA256";
        private string service_name = "s3";
        private string aws_access_key_id = "YOUR_AWS_ACCESS_KEY_ID";
        private string aws_secret_access_key = "YOUR_AWS_SECRET_ACCESS_KEY";
        /// <summary>
        /// X-Amz-Expires, in seconds.
        /// </summary>
        private string expires_time = "3600";
        /// <summary>
        /// Only host is signed, which matches the single header line written in canonical_request.
        /// </summary>
        private string signed_headers = "host";
        // Read once a request in Get2Url, so the date that is signed is the date the url sends.
        private DateTime datetime_now;
        private string nianyueri { get { return datetime_now.ToString(DateStringFormat, CultureInfo.InvariantCulture); } }
        private string utc_time { get { return datetime_now.ToString(ISO8601BasicFormat, CultureInfo.InvariantCulture); } }
        // 输出结果
        private string canonical_request_hash = "";
        private string signature = "";
        private string url
        {
            get
            {
                // This query must match the canonical query string in canonical_request parameter
                // for parameter, in the same order and encoding, with X-Amz-Signature added last.
                return "https://" + host + file_path + "?X-Amz-Algorithm=" + encryption_method
                     + "&X-Amz-Credential=" + aws_access_key_id + "%2F" + nianyueri + "%2F" + region_name + "%2F" + service_name + "%2Faws4_request"
                     + "&X-Amz-Date=" + utc_time
                     + "&X-Amz-Expires=" + expires_time
                     + "&X-Amz-SignedHeaders=" + signed_headers
                     + "&X-Amz-Signature=" + signature;
            }
        }
        // 数据目录
        private string mfile_path = "";
        private string file_path
        {
            get { return mfile_path; }
            // Encoding happens on assignment, so the stored path is already the encoded form used
            // by both canonical_request and url.
            set { mfile_path = Hot2HttpHelpers.UrlEncode(value, true); }
        }
        private string canonical_request
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // Canonical request lines in the required order: method, encoded path, canonical
                // query string, the host header line, an empty line closing the header block, the
                // signed header list, and the UNSIGNED-PAYLOAD marker.
                sb.AppendFormat("{0}\n", "GET");
                sb.AppendFormat("{0}\n", file_path);
                // Query parameters appear in alphabetical order, with the credential's slashes
                // already encoded as %2F; X-Amz-Signature is left out because it is the value
                // being computed.
                sb.Append("X-Amz-Algorithm=" + encryption_method + "&X-Amz-Credential=" + aws_access_key_id + "%2F" + nianyueri + "%2F" + region_name + "%2F" + service_name + "%2F" + aws4_request + "&X-Amz-Date=" + utc_time + "&X-Amz-Expires=" + expires_time + "&X-Amz-SignedHeaders=host\n");
                sb.Append("host:" + bucket_name + "." + service_name + "." + region_name + ".amazonaws.com\n");
                sb.AppendFormat("{0}\n", "");
                sb.Append("host\n");
                sb.Append("UNSIGNED-PAYLOAD");
                return sb.ToString();
            }
        }
        private string string_to_sign
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                // String to sign: the algorithm, the timestamp, the credential scope
                // date/region/service/aws4_request, and then the hex hash of the canonical
                // request.
                sb.AppendFormat("{0}\n", encryption_method);
                sb.AppendFormat("{0}\n", utc_time);
                sb.AppendFormat("{0}\n", nianyueri + "/" + region_name + "/" + service_name + "/aws4_request");
                sb.AppendFormat("{0}", canonical_request_hash);
                return sb.ToString();
            }
        }

        /// <summary>
        /// 文件名 = 根地址 + /${0} + 版本名 + /${1}
        //      平台子文件夹名 ${0} = Android 或 Ios
        //      版本文件夹名${1} = 1.0.2 或 1.0.3 或 1.0.4
        /// </summary>
        public string GetVersionUrl(string ab2name)
        {
            // The version folder comes from Application.version, so each app build reads its own
            // folder.
            file_path = "/" + Hot2LoadAB2Config.GetFileName(Hot2LoadAB2Config.Platform) + "/" + Hot2LoadAB2Config.GetFileName(Application.version) + "/" + ab2name;
            return Get2Url();
        }
        /// <summary>
        /// 文件名 = 根地址 + /${0} + /${1}
        //      平台子文件夹名 ${0} = Android 或 Ios
        /// </summary>
        public string GetPlatformFolderUrl(string ab2name)
        {
            file_path = "/" + Hot2LoadAB2Config.GetFileName(Hot2LoadAB2Config.Platform) + "/" + ab2name;
            return Get2Url();
        }
        /// <summary>
        /// 文件名 = 根地址 + /${0} 
        //      平台子文件夹名 ${0} = config
        /// </summary>
        public string GetRootUrl(string ab2name)
        {
            file_path = "/" + ab2name;
            return Get2Url();
        }

        /// <summary>
        /// Order matters: string_to_sign embeds canonical_request_hash, and url embeds signature.
        /// These are instance fields on a singleton, so calls must not interleave.
        /// </summary>
        private string Get2Url()
        {
            // The signing-key date, the credential scope, X-Amz-Date and the string to sign all
            // derive from this single value.
            datetime_now = DateTime.UtcNow;
            // 获取规范请求
            canonical_request_hash = SHA256(canonical_request);
            // 获取签名算法
            byte[] signKey = getSignatureKey();
            // 获取签字
            signature = HmacSHA256Hex(signKey, string_to_sign);
            return url;
        }

        private String SHA256(String str)
        {
            byte[] buffer = Encoding.UTF8.GetBytes(str);
            var sha256 = new SHA256Managed();
            byte[] encrypted = sha256.ComputeHash(buffer);
            // Lowercase hex with the dashes removed, the form the string to sign requires.
            string result = BitConverter.ToString(encrypted).Replace("-", "").ToLower();
            return result;
        }
        private string ByteArrayToHexString(byte[] buf)
        {
            string result = BitConverter.ToString(buf);
            return result.Replace("-", "");
        }
        /// <summary>
        /// The final signature is the lowercase hex of HMAC-SHA256 over the string to sign.
        /// </summary>
        private string HmacSHA256Hex(byte[] signKey, string secret)
        {
            string signRet = string.Empty;
            using (var hmacsha256 = new HMACSHA256(signKey))
            {
                byte[] hash = hmacsha256.ComputeHash(Encoding.UTF8.GetBytes(secret));
                signRet = ByteArrayToHexString(hash);
            }
            return signRet.ToLower();
        }
        /// <summary>
        /// Raw-bytes variant for the key-derivation chain, where each step's output becomes the
        /// next step's key.
        /// </summary>
        private byte[] HmacSHA256(byte[] signKey, string secret)
        {
            byte[] signRet;
            using (var hmacsha256 = new HMACSHA256(signKey))
            {
                signRet = hmacsha256.ComputeHash(Encoding.UTF8.GetBytes(secret));
            }
            return signRet;
        }
        private byte[] getSignatureKey()
        {
            // Derivation chain: the secret prefixed with AWS4, then HMAC with the yyyyMMdd date,
            // the region, the service and the literal aws4_request; this date must equal the one
            // in the credential scope, or the signature will not verify.
            byte[] bytes = Encoding.UTF8.GetBytes("AWS4" + aws_secret_access_key);
            byte[] dateKey = HmacSHA256(bytes, nianyueri);
            byte[] regionKey = HmacSHA256(dateKey, region_name);
            byte[] serviceKey = HmacSHA256(regionKey, service_name);
            byte[] signingKey = HmacSHA256(serviceKey, "aws4_request");
            return signingKey;
        }
    }
}
