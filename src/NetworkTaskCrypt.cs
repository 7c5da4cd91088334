/*
 * Encrypts request parameters and decrypts response bodies with AES-256 in CBC mode with PKCS7
 * padding, using a fixed key and a fresh random IV per request. preProcess serializes the
 * non-ignored parameters to JSON, encrypts them, prefixes the IV, shuffles each full 32-byte block
 * and sends the Base64 result as parameter "d". postProcess undoes the shuffle, splits off the IV
 * and decrypts. packReplace is the block loop shared by both directions, and each direction
 * supplies its own rearrangement.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;

public class NetworkTaskCrypt : INetworkPreTask, INetworkPostTask
{
    private const int KEY_LENGTH = 32;
    private const int IV_LENGTH = 16;
    private const int KEY_SIZE = 256;
    private const int BLOCK_SIZE = 128;
    private const string CRYPTED_PARAM_KEY = "d";
    private const int BUF_SIZE = 1024;

    private byte[] _key;

    /// <summary>
    /// Entries index bytes within a 32-byte block, so each must lie in 0..31. The reverse step in
    /// postProcess restores every byte only if the table is a permutation of 0..31.
    /// </summary>
    private int[] _packReplaceTable;

    private List<string> _ignoreParamKeys;
    private AesManaged _aes = new AesManaged();

    public NetworkTaskCrypt(string key, int[] packReplaceTable, List<string> ignoreParamKeys = null)
    {
        Sys.assert(key != null, "key is null.");
        // This check counts characters. With ASCII characters the UTF-8 bytes below are exactly
        // 32, the length a 256-bit key needs.
        Sys.assert(key.Length == KEY_LENGTH, "key length is invalid.");
        _key = System.Text.Encoding.UTF8.GetBytes(key);

        Sys.assert(packReplaceTable != null, "packReplaceTable is null.");
        Sys.assert(packReplaceTable.Length == KEY_LENGTH, "packReplaceTable length is invalid.");
        _packReplaceTable = packReplaceTable;

        _ignoreParamKeys = (ignoreParamKeys != null) ? ignoreParamKeys : new List<string>();

        _aes.Padding = PaddingMode.PKCS7;
        _aes.Mode = CipherMode.CBC;
        _aes.KeySize = KEY_SIZE;
        _aes.BlockSize = BLOCK_SIZE;
    }

    public void preProcess(ref NetworkRequest request)
    {
        Sys.assert(request.body is Dictionary<string, string>, "body is not Dictionary<string, string>.");
        Dictionary<string, string> originalBody = (Dictionary<string, string>) request.body;
        Dictionary<string, string> ignoreParams = new Dictionary<string, string>();
        Dictionary<string, string> params_ = new Dictionary<string, string>();
        foreach (KeyValuePair<string, string> pair in originalBody) {
            if (_ignoreParamKeys.Contains(pair.Key)) {
                ignoreParams.Add(pair.Key, pair.Value);
            } else {
                params_.Add(pair.Key, pair.Value);
            }
        }

        byte[] iv;
        {
            // Each request draws a new 16-byte IV, which travels in the first 16 bytes of the
            // payload so the receiving side can decrypt.
            byte[] rnd = new byte[IV_LENGTH];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetNonZeroBytes(rnd);
            iv = rnd;
        }

        // AES encrypt
        ICryptoTransform encryptor;
        string json = MiniJSON.Json.Serialize(params_);
        byte[] orgBuf = System.Text.Encoding.UTF8.GetBytes(json);
        byte[] encryptedBuf;
        using (MemoryStream encrypting = new MemoryStream()) {
            using (encryptor = _aes.CreateEncryptor(_key, iv)) {
                using (CryptoStream crypto = new CryptoStream(encrypting, encryptor, CryptoStreamMode.Write)) {
                    crypto.Write(orgBuf, 0, orgBuf.Length);
                    // FlushFinalBlock writes the last padded block, and the buffer is read only
                    // after it. PKCS7 always adds padding, so 20 JSON bytes become 32 encrypted
                    // bytes, and 32 become 48.
                    crypto.FlushFinalBlock();
                    encryptedBuf = encrypting.ToArray();
                }
            }
        }

        // 連結
        int encryptedLen = encryptedBuf.Length;
        int cryptedLen = IV_LENGTH + encryptedLen;
        byte[] buf = new byte[cryptedLen];

        int size;
        IntPtr ptr;

        // IV
        size = System.Runtime.InteropServices.Marshal.SizeOf(iv[0]) * iv.Length;
        ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
        try {
            System.Runtime.InteropServices.Marshal.Copy(iv, 0, ptr, IV_LENGTH);
            System.Runtime.InteropServices.Marshal.Copy(ptr, buf, 0, IV_LENGTH);
        } finally {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
        }

        // 暗号化データ
        size = System.Runtime.InteropServices.Marshal.SizeOf(encryptedBuf[0]) * encryptedLen;
        ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
        try {
            System.Runtime.InteropServices.Marshal.Copy(encryptedBuf, 0, ptr, encryptedLen);
            System.Runtime.InteropServices.Marshal.Copy(ptr, buf, IV_LENGTH, encryptedLen);
        } finally {
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
        }

        // 置換
        packReplace(buf, (int offset) => {
            byte[] ret = new byte[KEY_LENGTH];
            int i = 0;
            foreach (int p in _packReplaceTable) {
                ret[i] = buf[p + offset];
                i++;
            }
            return ret;
        });

        // Adding "d" throws if an ignored key named "d" is already present. The body becomes only
        // the ignored parameters plus the Base64 payload.
        ignoreParams.Add(CRYPTED_PARAM_KEY, Convert.ToBase64String(buf));
        request.body = ignoreParams;
    }

    public void postProcess(ref NetworkResponse response)
    {
        // 通信失敗時は復号処理を通さない
        if (response.errorMessage != null) {
            return;
        }

        Sys.assert(response.body is byte[], "body is not byte[].");

        byte[] body = (byte[]) response.body;
        Sys.assert(body.Length > IV_LENGTH, "body.Length is short.");

        // 置換処理を戻す
        packReplace(body, (int offset) => {
            byte[] ret = new byte[KEY_LENGTH];
            int i = 0;
            foreach (int p in _packReplaceTable) {
                ret[p] = body[i + offset];
                i++;
            }
            return ret;
        });

        byte[] ivBuf = new byte[IV_LENGTH];
        int restoreLen = body.Length - IV_LENGTH;
        byte[] restoreBuf = new byte[restoreLen];

        Buffer.BlockCopy(body, 0, ivBuf, 0, IV_LENGTH);
        Buffer.BlockCopy(body, IV_LENGTH, restoreBuf, 0, restoreLen);

        byte[] restoredBuf = null;
        using (MemoryStream sourceStream = new MemoryStream()) {
            sourceStream.Write(restoreBuf, 0, restoreLen);
            sourceStream.Position = 0;
            using (MemoryStream destinationStream = new MemoryStream()) {
                using (ICryptoTransform decryptor = _aes.CreateDecryptor(_key, ivBuf)) {
                    using (CryptoStream cryptoStream = new CryptoStream(sourceStream, decryptor, CryptoStreamMode.Read)) {
                        byte[] buffer = new byte[BUF_SIZE];
                        int bytesRead = 0;
                        // Decryption streams in 1024-byte chunks, and the PKCS7 padding is
                        // stripped, so restoredBuf holds just the plaintext.
                        while ((bytesRead = cryptoStream.Read(buffer, 0, BUF_SIZE)) > 0) {
                            destinationStream.Write(buffer, 0, bytesRead);
                        }
                    }
                }
                restoredBuf = destinationStream.ToArray();
            }
        }

        response.body = restoredBuf;
    }

    private void packReplace(byte[] buf, Func<int, byte[]> createPackCB)
    {
        int len = buf.Length;
        // Only whole 32-byte blocks are visited. A 70-byte buffer rearranges the blocks at offsets
        // 0 and 32 and leaves bytes 64..69 unchanged, in both directions.
        for (int i = 0; i + KEY_LENGTH <= len; i += KEY_LENGTH) {
            byte[] pack = createPackCB(i);
            int idx = 0;
            foreach(byte b in pack) {
                buf[idx + i] = b;
                idx++;
            }
        }
    }
}
