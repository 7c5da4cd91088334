/*
 * Pre and post tasks that rewrite a request before sending or a response after receiving, both
 * passed by ref. The JSON and MessagePack tasks encode the body on the way out and decode it on
 * the way back. The text-decode task turns raw bytes into a string, and the GZip task turns them
 * into decompressed bytes. Each post task that changes the body returns early when errorMessage is
 * set, so failed responses pass through unchanged. The body-type asserts make order matter: the
 * JSON post task expects a string body, which NetworkTaskTextDecode can produce from bytes.
 */
using System.Collections.Generic;
using Ionic.Zlib;
using UnityEngine;

/// <summary>
/// JSONテキスト用のタスク.
/// </summary>
public class NetworkTaskJson : INetworkPostTask, INetworkPreTask
{
    public void preProcess(ref NetworkRequest request)
    {
        // Turning the body into a string makes NetworkProcessHttp send it on its JSON path with
        // the text/json content type.
        request.body = MiniJSON.Json.Serialize(request.body);
    }

    public void postProcess(ref NetworkResponse response)
    {
        if (response.errorMessage != null)
        {
            return;
        }

        Sys.assert(response.body is string, "response is not string.");

        // Only a JSON object becomes the new body; a top-level array or a parse failure leaves the
        // original string in place.
        Dictionary<string, object> body = MiniJSON.Json.Deserialize((string)response.body) as Dictionary<string, object>;
        if (body == null)
        {
            return;
        }

        response.body = body;
    }
}

/// <summary>
/// MessagePack用のタスク.
/// </summary>
public class NetworkTaskMsgPack : INetworkPostTask, INetworkPreTask
{
    public void preProcess(ref NetworkRequest request)
    {
        // The serialized result is sent by whichever createWWW branch matches its type.
        request.body = MessagePack.serialize(request.body);
    }

    public void postProcess(ref NetworkResponse response)
    {
        if (response.errorMessage != null)
        {
            return;
        }

        Sys.assert(response.body is byte[], "response is not binary.");

        // When decoding returns null, the body stays as the raw bytes.
        object body = MessagePack.deserialize((byte[])response.body);
        if (body == null)
        {
            return;
        }

        response.body = body;
    }
}

/// <summary>
/// ログ出力用のタスク.
/// </summary>
public class NetworkTaskDebugLog : INetworkPostTask
{
    public void postProcess(ref NetworkResponse response)
    {
        if (response.headers != null)
        {
            string result = "<ResponseHeader>\n";
            foreach (var pair in response.headers)
            {
                result += pair.Key + ": " + pair.Value + "\n";
            }
        }

        if (response.body != null)
        {
            if (response.body is string)
            {
            }
            else if (response.body is byte[])
            {
                object body = MessagePack.deserialize((byte[])response.body);
            }
        }

        if (response.errorMessage != null)
        {
        }
    }
}

/// <summary>
/// バイナリテキストデコード.
/// </summary>
public class NetworkTaskTextDecode : INetworkPostTask
{
    private System.Text.Encoding _encoding;

    public NetworkTaskTextDecode(System.Text.Encoding encoding)
    {
        _encoding = encoding;
    }

    public void postProcess(ref NetworkResponse response)
    {
        if (response.errorMessage != null)
        {
            return;
        }

        Sys.assert(response.body is byte[], "response is not binary.");
        // as byte[] yields null for any other type, and GetString(null) then throws
        // ArgumentNullException.
        response.body = _encoding.GetString(response.body as byte[]);
    }
}

/// <summary>
/// ZLIB解凍.
/// </summary>
public class NetworkTaskZlibDecompress : INetworkPostTask
{
    private const int BUF_SIZE = 1024;

    public void postProcess(ref NetworkResponse response)
    {
        if (response.errorMessage != null)
        {
            return;
        }

        Sys.assert(response.body is byte[], "response is not binary.");
        // The bytes are read as GZip-format data through Ionic.Zlib's GZipStream, and the array is
        // replaced by the inflated bytes.
        byte[] zippedData = (byte[])response.body;
        using (System.IO.MemoryStream mStream = new System.IO.MemoryStream(zippedData))
        {
            response.body = unzip(mStream);
        }
    }

    private byte[] unzip(System.IO.MemoryStream input)
    {
        using (var output = new System.IO.MemoryStream())
        {
            // Rewinds before reading, so decompression starts at the first byte even if the stream
            // was read earlier.
            input.Seek(0, System.IO.SeekOrigin.Begin);

            using (GZipStream gz = new GZipStream(input, CompressionMode.Decompress))
            {
                byte[] buf = new byte[BUF_SIZE];
                int size = 0;
                // Reads in 1024-byte chunks until Read returns 0; for example, a 2500-byte result
                // arrives as 1024, 1024 and 452 bytes.
                while ((size = gz.Read(buf, 0, BUF_SIZE)) > 0)
                {
                    output.Write(buf, 0, size);
                }
            }
            return output.ToArray();
        }
    }
}
