/*
 * Runs file reads and writes as queued coroutines, optionally AES-encrypting contents, and loads
 * asset bundles through Unity's WWW cache. read and write only enqueue an iterator; Update hands
 * the next one to the CoroutineWorker whenever it reports empty, so operations start in request
 * order. writeAsync reads the current file, decrypts it, lets the caller build new contents from
 * it, then encrypts and writes them back in place, stored as a 16-byte IV followed by CBC
 * ciphertext.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Security.Cryptography;
using System.IO;
using System.Collections.Generic;

public class FileManager : SingletonBaseWithGameObject<FileManager>{
  private const int KEY_SIZE_BYTE = 32;
  private const int KEY_SIZE_BIT = 256;
  private const int IV_SIZE_BYTE = 16;
  private const int BLOCK_SIZE_BIT = 128;
  private const int BUF_SIZE_BYTE = 1024;
  Queue _queue = new Queue();
  CoroutineWorker _worker = new CoroutineWorker();

  //=============================================================================
  // public
  //=============================================================================
  public void readByWWW(string path, int version, uint crc, Action<AssetBundle> onRead, Action<float> setProgress = null){
    StartCoroutine(readByWWWAcync(path, version, crc, onRead, setProgress));
  }

  public void read(string path, Action<byte[]> onRead, string cryptKey=null){
    _queue.Enqueue(readAsync(path, onRead, cryptKey));
  }

  public void write(string path, Func<byte[], byte[]> createData, Action onWritten, Action onFailed=null, string cryptKey=null){
    _queue.Enqueue(writeAsync(path, createData, onWritten, onFailed, cryptKey));
  }

  /// <summary>
  /// userData is captured for createData and onWritten; onFailed is invoked without a null check,
  /// so pass a non-null one.
  /// </summary>
  public void write(string path, Func<byte[], object, byte[]> createData, Action<object> onWritten, Action onFailed, object userData, string cryptKey=null){
    write(path, (byte[] data) => createData(data, userData), () => onWritten(userData), () => onFailed(), cryptKey);
  }

  public bool isExistsFile(string path){
    return (File.Exists(path));
  }

  public void del(string path){
    File.Delete(path);
  }

  /// <summary>
  /// Multiplies StatFs block size by available blocks for the persistent data path; widening to
  /// long first means 4096 × 1,000,000 yields 4,096,000,000 without int overflow.
  /// </summary>
  public long getFreeSpace() {
    AndroidJavaObject statsManager = new AndroidJavaObject("android.os.StatFs", Application.persistentDataPath); 
    long freeSpace = (long)statsManager.Call<int>("getBlockSize") * statsManager.Call<int>("getAvailableBlocks");
    return freeSpace;
  }

  //=============================================================================
  // protected
  //=============================================================================
  protected virtual void Start(){
    _worker.start(this);
  }

  protected virtual void Update(){
    if(_worker.isEmpty && _queue.Count > 0) {
      IEnumerator work = _queue.Peek() as IEnumerator;
      _worker.setWork(work);
      _queue.Dequeue();
    }
  }

  /// <summary>
  /// Pending operations that have not started are dropped, so their callbacks never run.
  /// </summary>
  protected override void OnDestroy(){
    base.OnDestroy();
    _worker.stop(this);
    _queue.Clear();
  }

  //=============================================================================
  // private
  //=============================================================================
  private IEnumerator readByWWWAcync(string path, int version, uint crc, Action<AssetBundle> onRead, Action<float> setProgress = null){
    Action<float> safeProgress = (float p) => {if(setProgress != null) setProgress(p);};
    // LoadFromCacheOrDownload needs the cache ready, so poll once per frame.
    while(!Caching.ready)
    {
      yield return null;
    }
    using (WWW www = WWW.LoadFromCacheOrDownload(path, version, crc))
    {
      while (!www.isDone)
      {
        safeProgress(www.progress);
        yield return null;
      }
      safeProgress(1.0f);

      AssetBundle ab = null;
      string err = www.error;
      if(!string.IsNullOrEmpty(err)){}
      else ab = www.assetBundle;
      if(onRead != null) onRead(ab);
    }
  }

  private IEnumerator readAsync(string path, Action<byte[]> onRead, string cryptKey){
    yield return new WaitForEndOfFrame();
    using(FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read)){
      bool isRead = false;
      byte[] file = new byte[fs.Length];
      AsyncCallback readCB = (IAsyncResult readResult) => {isRead = true;};
      // The callback only sets a flag, which the coroutine polls each frame instead of blocking.
      fs.BeginRead(file, 0, file.Length, readCB, null);
      while(!isRead) yield return null;

      if(!string.IsNullOrEmpty(cryptKey)){
        RijndaelManaged aes = new RijndaelManaged();
        initAes(aes, cryptKey);
        file = decrypt(aes, file);
        yield return null;
      }
      if(onRead != null) onRead(file);
    }
  }

  private IEnumerator writeAsync(string path, Func<byte[], byte[]> createData, Action onWritten, Action onFailed, string cryptKey){
    yield return new WaitForEndOfFrame();

    PathExtension.createDirs(path);
    FileStream fs = null;
    // Shared failure path: notify the caller and close the stream if it was opened; onWritten is
    // not called afterwards.
    Action failed = () => {
      if(onFailed != null)onFailed();
      if(fs != null)fs.Dispose();
    };
    try {
      fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
      if(fs == null) throw new NullReferenceException();
    }catch{
      failed();
      yield break;
    }

    bool isRead = false;
    // A newly created file has length 0, so createData gets an empty array, which decrypt passes
    // through unchanged.
    byte[] file = new byte[fs.Length];
    AsyncCallback readCB = (IAsyncResult readResult) => {isRead = true;};
    try {
      fs.BeginRead(file, 0, file.Length, readCB, null);
    }catch{
      failed();
      yield break;
    }
    while(!isRead) yield return null;

    RijndaelManaged aes = null;
    if(!string.IsNullOrEmpty(cryptKey)){
      try {
        aes = new RijndaelManaged();
        initAes(aes, cryptKey);
        file = decrypt(aes, file);
      }catch{
        failed();
        yield break;
      }
      yield return null;
    }

    bool isWritten = false;
    AsyncCallback writeCB = (IAsyncResult writeResult) => {isWritten = true;};
    byte[] newData;
    try {
      newData = createData(file);
    }catch{
      failed();
      yield break;
    }
    // A null result means nothing to write: the file is closed untouched and neither onWritten nor
    // onFailed runs.
    if(newData == null){
      writeCB(null);
      fs.Dispose();
      yield break;
    }
    if(aes != null){
      newData = encrypt(aes, newData);
      yield return null;
    }
    try {
      // The earlier read left the position at end of file; writing there would append.
      fs.Seek(0, SeekOrigin.Begin);
      fs.BeginWrite(newData, 0, newData.Length, writeCB, null);  
    }catch{
      failed();
      yield break;
    }
    while(!isWritten) yield return null;

    try {
      // Drops stale bytes when the new contents are shorter, e.g. 48 bytes written over a 64-byte
      // file.
      fs.SetLength(newData.Length);
    }catch{
      failed();
      yield break;
    }
    fs.Dispose();

    if(onWritten != null) onWritten();
  }

  /// <summary>
  /// AES-256, CBC, PKCS7; the IV is assigned later by encrypt or decrypt.
  /// </summary>
  private void initAes(RijndaelManaged aes, string key){
    aes.BlockSize = BLOCK_SIZE_BIT;
    aes.KeySize = KEY_SIZE_BIT;
    aes.Mode = CipherMode.CBC;
    aes.Padding = PaddingMode.PKCS7;
    aes.Key = key.ToBytes(KEY_SIZE_BYTE);
  }

  /// <summary>
  /// Returns the random 16-byte IV followed by ciphertext; PKCS7 always pads, so 20 input bytes
  /// give 32 of ciphertext and 48 in total. Empty input is returned unencrypted.
  /// </summary>
  private byte[] encrypt(RijndaelManaged aes, byte[] org) {
    int len = org.Length;
    if(len <= 0) return org;

    byte[] iv = new byte[IV_SIZE_BYTE];
    RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
    rng.GetNonZeroBytes(iv);
    aes.IV = iv;

    byte[] encrypted = org;
    using (ICryptoTransform encryptor = aes.CreateEncryptor()){
      encrypted = encryptor.TransformFinalBlock(encrypted, 0, len);
    }

    byte[] newData = new byte[encrypted.Length + IV_SIZE_BYTE];
    Buffer.BlockCopy(aes.IV, 0, newData, 0, IV_SIZE_BYTE);
    Buffer.BlockCopy(encrypted, 0, newData, IV_SIZE_BYTE, encrypted.Length);
    return newData;
  }

  /// <summary>
  /// Splits off the leading 16-byte IV and decrypts the rest, e.g. 48 bytes become 32 of
  /// ciphertext. Empty input is returned unchanged.
  /// </summary>
  private byte[] decrypt(RijndaelManaged aes, byte[] org){
    int len = org.Length;
    if(len <= 0) return org;

    //IV
    byte[] iv = new byte[IV_SIZE_BYTE];
    Buffer.BlockCopy(org, 0, iv, 0, IV_SIZE_BYTE);
    aes.IV = iv;

    int dataLen = len - IV_SIZE_BYTE;
    //encrypted Data
    byte[] encrypted = new byte[dataLen];
    Buffer.BlockCopy(org, IV_SIZE_BYTE, encrypted, 0, dataLen);

    byte[] decrypted = encrypted;
    using (ICryptoTransform decryptor = aes.CreateDecryptor()){
      decrypted = decryptor.TransformFinalBlock(decrypted, 0, dataLen);
    }
    return decrypted;
  }
}
