/*
 * Encodes .NET values to MessagePack bytes and decodes them back. The static serialize builds a
 * fresh Serializer per call, which walks the object graph recursively, picks the smallest encoding
 * for each integer, and stages output in a 32768-byte buffer before copying it to a MemoryStream.
 * The static deserialize builds a fresh Deserializer that reads one format byte at a time and
 * returns integers as long, floats as double, strings, byte arrays, List<object> for arrays and
 * Dictionary<string, object> for maps. Both share AbstractParser's format codes, sizes and
 * byte-order helper.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Collections;


/// <summary>
/// msgpackシリアライザ.
/// </summary>
public class MessagePack
{
	/// <summary>
	/// object define.
	/// </summary>
	private abstract class AbstractParser
	{
		/// <summary>
		/// Format bytes; the UPPER_LIMIT and LOWER_LIMIT values mark the edges of the fixed ranges:
		/// 0x00 to 0x7f positive integers, 0x80 to 0x8f maps, 0x90 to 0x9f arrays, 0xa0 to 0xbf
		/// strings and 0xe0 to 0xff negative integers.
		/// </summary>
		protected const byte CODE_POSITIVE_FIX_NUM_UPPER_LIMIT = 0x7f;
		protected const byte CODE_FIX_MAP_UPPER_LIMIT = 0x8f;
		protected const byte CODE_FIX_ARRAY_UPPER_LIMIT = 0x9f;
		protected const byte CODE_FIX_RAW_UPPER_LIMIT = 0xbf;
		protected const byte CODE_NULL = 0xc0;
		protected const byte CODE_FALSE = 0xc2;
		protected const byte CODE_TRUE = 0xc3;
		protected const byte CODE_BIN8 = 0xc4;
		protected const byte CODE_BIN16 = 0xc5;
		protected const byte CODE_BIN32 = 0xc6;
		protected const byte CODE_FLOAT = 0xca;
		protected const byte CODE_DOUBLE = 0xcb;
		protected const byte CODE_UINT8 = 0xcc;
		protected const byte CODE_UINT16 = 0xcd;
		protected const byte CODE_UINT32 = 0xce;
		protected const byte CODE_UINT64 = 0xcf;
		protected const byte CODE_INT8 = 0xd0;
		protected const byte CODE_INT16 = 0xd1;
		protected const byte CODE_INT32 = 0xd2;
		protected const byte CODE_INT64 = 0xd3;
		protected const byte CODE_RAW8 = 0xd9;
		protected const byte CODE_RAW16 = 0xda;
		protected const byte CODE_RAW32 = 0xdb;
		protected const byte CODE_ARRAY16 = 0xdc;
		protected const byte CODE_ARRAY32 = 0xdd;
		protected const byte CODE_MAP16 = 0xde;
		protected const byte CODE_MAP32 = 0xdf;
		protected const byte CODE_NEGATIVE_FIX_NUM_LOWER_LIMIT = 0xe0;

		/// <summary>
		/// Masks keep the format byte's low bits, which hold the inline count of a fix map, fix
		/// array or fix string, e.g. 0x93 &amp; 0xf gives 3 elements.
		/// </summary>
		protected const int CODE_FIX_MAP_MASK = 0xf;
		protected const int CODE_FIX_ARRAY_MASK = 0xf;
		protected const int CODE_FIX_RAW_MASK = 0x1f;
		/// <summary>
		/// Eight bytes covers the widest fixed-size payload, a 64-bit integer or a double, so one
		/// scratch array serves every number.
		/// </summary>
		protected const int TMP_BUFFER_SIZE = 8;
		protected const int TMP_STR_BUFFER_SIZE = 1024;
		protected const int FIX_ARRAY_COUNT_MAX = 16;
		protected const int FIX_MAP_COUNT_MAX = 16;

		/// @brief Encoding Method.
		protected Encoding _encoder = Encoding.UTF8;

		/// @brief Local pointer.
		protected byte[] _endianTmpBuf = new byte[TMP_BUFFER_SIZE];

		/// <summary>
		/// Byte widths used as read and write lengths for each fixed-size type, e.g. 4 for UInt32
		/// and 8 for double.
		/// </summary>
		protected static readonly int SIZEOF_UINT8 = sizeof(Byte);
		protected static readonly int SIZEOF_UINT16 = sizeof(UInt16);
		protected static readonly int SIZEOF_UINT32 = sizeof(UInt32);
		protected static readonly int SIZEOF_UINT64 = sizeof(UInt64);
		protected static readonly int SIZEOF_INT8 = sizeof(SByte);
		protected static readonly int SIZEOF_INT16 = sizeof(Int16);
		protected static readonly int SIZEOF_INT32 = sizeof(Int32);
		protected static readonly int SIZEOF_INT64 = sizeof(Int64);
		protected static readonly int SIZEOF_FLOAT = sizeof(float);
		protected static readonly int SIZEOF_DOUBLE = sizeof(double);

		/// @biref for BigEndian of LittleEndian system.
		protected byte[] convEndian(byte[] src, int bitCount)
		{
			Sys.assert(src != null, "src is null.");
			Sys.assert(0 < bitCount && bitCount <= TMP_BUFFER_SIZE, "bitCount is out of range.");

			// conv little endian.
			if (BitConverter.IsLittleEndian)
			{
				// MessagePack numbers are big-endian, so on a little-endian host the first
				// bitCount bytes are copied in reverse into the shared _endianTmpBuf; that result
				// is overwritten by the next call, so it must be used before then.
				for (int i = 0; i < bitCount; i++)
				{
					_endianTmpBuf[i] = src[bitCount - i - 1];
				}
				return _endianTmpBuf;
			}
			// On a big-endian host the bytes are already in order and the caller's own array is
			// returned.
			return src;
		}
	}

	// ========================================================================
	// Serializer
	// ========================================================================
	/// @brief Serializer.
	private class Serializer : AbstractParser
	{
		// ===============================================
		// 公開関数(public)
		// ===============================================

		/// @brief Serialize.
		public byte[] serialize(object obj)
		{
			// Top-level null is rejected here; the static wrapper returns null before reaching
			// this, and nested nulls are written as CODE_NULL.
			Sys.assert(obj != null, "obj is null.");
			byte[] retBuf;
			using (MemoryStream srcStream = new MemoryStream())
			{
				// allocate stream.
				serialize(srcStream, obj);

				// flash temporary buffer.
				if (_totalSize > 0)
				{
					// Bytes still staged in _buffTmpBuff after the walk must be copied out, or the
					// tail of the encoding would be lost.
					srcStream.Write(_buffTmpBuff, 0, _totalSize);
				}

				// conv just size buffer.
				srcStream.Flush();
				retBuf = srcStream.ToArray();
			}
			return retBuf;
		}

		/// <summary>
		/// Dispatches on the runtime type to the typed overloads; long also covers Int64.
		/// IDictionary is tested before IList, so a type implementing both is written as a map, and
		/// any other object is written as the string from its ToString.
		/// </summary>
		private void serialize(Stream stream, object obj)
		{
			if (obj == null)
			{
				serializeNull(stream);
			}
			else if (obj is Boolean)
			{
				serialize(stream, (Boolean)obj);
			}
			else if (obj is SByte)
			{
				serialize(stream, (SByte)obj);
			}
			else if (obj is Byte)
			{
				serialize(stream, (Byte)obj);
			}
			else if (obj is Int16)
			{
				serialize(stream, (Int16)obj);
			}
			else if (obj is UInt16)
			{
				serialize(stream, (UInt16)obj);
			}
			else if (obj is Int32)
			{
				serialize(stream, (Int32)obj);
			}
			else if (obj is UInt32)
			{
				serialize(stream, (UInt32)obj);
			}
			else if (obj is long)
			{
				serialize(stream, (long)obj);
			}
			else if (obj is UInt64)
			{
				serialize(stream, (UInt64)obj);
			}
			else if (obj is float)
			{
				serialize(stream, (float)obj);
			}
			else if (obj is double)
			{
				serialize(stream, (double)obj);
			}
			else if (obj is string)
			{
				serialize(stream, (string)obj);
			}
			else
			{
				// 配列戻りは、IListで統一
				IList array;
				IDictionary map;
				if ((map = obj as IDictionary) != null)
				{
					serialize(stream, map);
				}
				else if ((array = obj as IList) != null)
				{
					serialize(stream, array);
				}
				else
				{
					serialize(stream, obj.ToString());
				}
			}
		}
		
		private void serializeNull(Stream stream)
		{
			write(stream, CODE_NULL);
		}
		private void serialize(Stream stream, bool value)
		{
			write(stream, value == false ? CODE_FALSE : CODE_TRUE);
		}
		private void serialize(Stream stream, SByte value)
		{
			// Values from -32 to 127 fit one fix integer byte, e.g. -5 becomes 0xfb, while -100
			// needs the prefix and becomes 0xd0 0x9c.
			if (value >= -32)
			{
				write(stream, (byte)value);
			}
			else
			{
				write(stream, CODE_INT8);
				write(stream, (byte)value);
			}
		}
		private void serialize(Stream stream, Byte value)
		{
			// 0 to 127 is a positive fix integer written as is; 128 to 255 needs the 0xcc prefix,
			// e.g. 200 becomes 0xcc 0xc8.
			if (value <= CODE_POSITIVE_FIX_NUM_UPPER_LIMIT)
			{
				write(stream, (byte)value);
			}
			else
			{
				write(stream, CODE_UINT8);
				write(stream, (byte)value);
			}
		}
		private void serialize(Stream stream, Int16 value)
		{
			// Non-negative values go through the unsigned path so they get the shortest unsigned
			// form, and -128 to -1 go through SByte.
			if (value >= 0)
			{
				serialize(stream, unchecked((UInt16)value));
			}
			else if (value >= -128)
			{
				serialize(stream, unchecked((SByte)value));
			}
			else
			{
				// Below -128 the two's-complement bits follow 0xd1 in big-endian order, e.g. -200
				// becomes 0xd1 0xff 0x38.
				write(stream, CODE_INT16);
				write(stream, unchecked((UInt16)value));
			}
		}
		private void serialize(Stream stream, UInt16 value)
		{
			// Values under 256 drop to the Byte form; larger ones take 0xcd plus two bytes, e.g.
			// 300 is written as 0xcd 0x01 0x2c.
			if (value < 256)
			{
				serialize(stream, unchecked((Byte)value));
			}
			else
			{
				write(stream, CODE_UINT16);
				write(stream, unchecked((UInt16)value));
			}
		}
		/// <summary>
		/// Each signed width falls through to the narrowest range that holds the value, so -1 takes
		/// one byte and 100000 takes 0xce plus four bytes via the unsigned path.
		/// </summary>
		private void serialize(Stream stream, Int32 value)
		{
			if (value >= 0)
			{
				serialize(stream, unchecked((UInt32)value));
			}
			else if (value >= -128)
			{
				serialize(stream, unchecked((SByte)value));
			}
			else if (value >= -32768)
			{
				serialize(stream, unchecked((Int16)value));
			}
			else
			{
				write(stream, CODE_INT32);
				write(stream, unchecked((UInt32)value));
			}
		}
		private void serialize(Stream stream, UInt32 value)
		{
			if (value < 256)
			{
				serialize(stream, unchecked((Byte)value));
			}
			else
			{
				if (value < 65536)
				{
					serialize(stream, unchecked((UInt16)value));
				}
				else
				{
					write(stream, CODE_UINT32);
					write(stream, unchecked((UInt32)value));
				}
			}
		}
		/// <summary>
		/// Same cascade for 64-bit values; only values below Int32.MinValue reach the 0xd3 form
		/// with eight bytes.
		/// </summary>
		private void serialize(Stream stream, long value)
		{
			if (value >= 0)
			{
				serialize(stream, unchecked((UInt64)value));
			}
			else if (value >= -128)
			{
				serialize(stream, unchecked((SByte)value));
			}
			else if (value >= -32768)
			{
				serialize(stream, unchecked((Int16)value));
			}
			else if (value >= -2147483648)
			{
				serialize(stream, unchecked((Int32)value));
			}
			else
			{
				write(stream, CODE_INT64);
				write(stream, unchecked((UInt64)value));
			}
		}
		/// <summary>
		/// In this overload only values of 2^32 and above are written with 0xcf and all eight
		/// bytes.
		/// </summary>
		private void serialize(Stream stream, UInt64 value)
		{
			if (value < 256)
			{
				serialize(stream, unchecked((byte)value));
			}
			else if (value < 65536)
			{
				serialize(stream, unchecked((UInt16)value));
			}
			else if (value < 4294967296)
			{
				serialize(stream, unchecked((UInt32)value));
			}
			else
			{
				write(stream, CODE_UINT64);
				write(stream, value);
			}
		}
		private void serialize(Stream stream, float value)
		{
			// BitConverter gives host byte order; convEndian reorders it to the big-endian order
			// the format requires before the four payload bytes are written.
			byte[] srcBuf = BitConverter.GetBytes(value);
			write(stream, CODE_FLOAT);
			write(stream, convEndian(srcBuf, SIZEOF_FLOAT), SIZEOF_FLOAT);
		}
		private void serialize(Stream stream, double value)
		{
			byte[] srcBuf = BitConverter.GetBytes(value);
			write(stream, CODE_DOUBLE);
			write(stream, convEndian(srcBuf, SIZEOF_DOUBLE), SIZEOF_DOUBLE);
		}
		private void serialize(Stream stream, string value)
		{
			// The length is the UTF-8 byte count, not the character count; under 16 bytes the
			// one-byte form 0xa0 plus length is used, e.g. abc becomes 0xa3 followed by its three
			// bytes.
			byte[] str = _encoder.GetBytes(value);
			int byteCount = str.Length;
			if (byteCount < 16)
			{ // fixstr format
				write(stream, (byte)(0xa0 + byteCount));
			}
			else if (byteCount < 256)
			{ // str8 format
				write(stream, CODE_RAW8);
				write(stream, (byte)byteCount);
			}
			else if (byteCount < 65536)
			{ // str16 format
				write(stream, CODE_RAW16);
				write(stream, (UInt16)byteCount);
			}
			else
			{ // str32 format
				write(stream, CODE_RAW32);
				write(stream, (UInt32)byteCount);
			}
			write(stream, str, byteCount);
		}
		private void serialize(Stream stream, IList arr)
		{
			// The header carries the element count, then each element is written recursively in
			// list order.
			int len = arr.Count;
			if (len < 16)
			{ // fixarray format
				write(stream, (byte)(0x90 + len));
			}
			else if (len < 65536)
			{ // array16 format
				write(stream, CODE_ARRAY16);
				write(stream, (UInt16)len);
			}
			else
			{ // array32 format
				write(stream, CODE_ARRAY32);
				write(stream, (UInt32)len);
			}

			foreach (object obj in arr)
			{
				serialize(stream, obj);
			}
		}
		private void serialize(Stream stream, IDictionary map)
		{
			int len = map.Count;
			// Header rules match arrays, with 0x80 plus the count for fewer than FIX_MAP_COUNT_MAX
			// entries; keys and values then alternate after it.
			if (len < FIX_MAP_COUNT_MAX)
			{ // fixmap format
				write(stream, (byte)(0x80 + len));
			}
			else if (len < 65536)
			{ // map16 format
				write(stream, CODE_MAP16);
				write(stream, (UInt16)len);
			}
			else
			{ // map32 format
				write(stream, CODE_MAP32);
				write(stream, (UInt32)len);
			}

			// Dictionaryは処理を分ける
			Dictionary<string, object> dict = (map as Dictionary<string, object>);
			// A Dictionary<string, object> is walked by its typed pairs; any other IDictionary
			// goes through its Keys and indexer, so keys of any type pass through the object
			// dispatcher.
			if(dict != null)
			{
				foreach (KeyValuePair<string, object> pair in dict)
				{
					serialize(stream, pair.Key);
					serialize(stream, pair.Value);
				}
			}
			else
			{
				// map to sequence IDictionaryを処理経路に含める
				foreach (object key in map.Keys)
				{
					serialize(stream, key);
					serialize(stream, map[key]);
				}
			}
		}

		// write to stream.
		private void write(Stream stream, Byte value)
		{
			write(stream, value, SIZEOF_UINT8);
		}
		private void write(Stream stream, UInt16 value)
		{
			write(stream, (UInt64)value, SIZEOF_UINT16);
		}
		private void write(Stream stream, UInt32 value)
		{
			write(stream, (UInt64)value, SIZEOF_UINT32);
		}
		private void write(Stream stream, UInt64 value)
		{
			write(stream, value, SIZEOF_UINT64);
		}
		/// <summary>
		/// Writes the low size bytes of value, most significant first, e.g. 0x012c with size 2
		/// gives 0x01 then 0x2c. The bytes go into _tmpBuf, which the next call reuses.
		/// </summary>
		private void write(Stream stream, UInt64 value, int size)
		{
			for (int i = 0; i < size; ++i)
			{
				_tmpBuf[i] = (Byte)((value) >> ((size - i - 1) * 8));
			}
			write(stream, _tmpBuf, size);
		}
		private void write(Stream stream, byte[] bytes, int size)
		{
			// Flushes the staging buffer before a write that would fill it, keeping earlier bytes
			// ahead of later ones in the stream.
			if (_totalSize + size >= TMP_BUFF_SIZE)
			{
				stream.Write(_buffTmpBuff, 0, _totalSize);
				_totalSize = 0;
			}
			// A block as large as the whole staging buffer is written straight to the stream; the
			// buffer was flushed just above, so byte order is kept.
			if (size >= TMP_BUFF_SIZE)
			{
				stream.Write(bytes, 0, size);
				return;
			}
			Buffer.BlockCopy(bytes, 0, _buffTmpBuff, _totalSize, size);
			_totalSize += size;
		}

		/// private variables.
		private const int TMP_BUFF_SIZE = 32768;
		/// <summary>
		/// Count of bytes staged in _buffTmpBuff that have not yet reached the stream.
		/// </summary>
		private int _totalSize;
		private byte[] _tmpBuf = new byte[TMP_BUFFER_SIZE];
		private byte[] _buffTmpBuff = new byte[TMP_BUFF_SIZE];
	}

	// ========================================================================
	// Deserializer
	// ========================================================================
	/// @brief Deserializer.
	private class Deserializer : AbstractParser
	{
		/// <summary>
		///  Deserialize.
		/// </summary>
		public object deserialize(byte[] buf)
		{
			Sys.assert(buf != null, "buf is null.");
			object ret;
			// Wraps the array in a read-only MemoryStream so the stream overload can be used; only
			// the first encoded value is decoded and any trailing bytes are ignored.
			using (MemoryStream stream = new MemoryStream(buf, 0, buf.Length, false))
			{
				ret = deserialize(stream);
			}
			return ret;
		}
		public object deserialize(Stream stream)
		{
			// read a byte as a format.
			int len;
			// The first byte selects the type; the fix ranges are tested in ascending order, so
			// each comparison needs only an upper limit.
			byte format = (byte)stream.ReadByte();
			Sys.assert(format >= 0, "format is invalid.");
			if (format <= CODE_POSITIVE_FIX_NUM_UPPER_LIMIT)
			{
				// Every integer form is returned as long, so callers can cast once regardless of
				// the encoded width.
				return (long)(int)format;
			}
			else if (format <= CODE_FIX_MAP_UPPER_LIMIT)
			{
				return deserializeMap(stream, format & CODE_FIX_MAP_MASK);
			}
			else if (format <= CODE_FIX_ARRAY_UPPER_LIMIT)
			{
				return this.deserializeArray(stream, format & CODE_FIX_ARRAY_MASK);
			}
			else if (format <= CODE_FIX_RAW_UPPER_LIMIT)
			{
				// A fix string carries its byte length in the low five bits, 0 to 31; the shared
				// _strTmpBuf grows when needed and is reused.
				long size = (int)(format & CODE_FIX_RAW_MASK);
				if (size > _strTmpBuf.Length)
				{
					_strTmpBuf = new byte[size];
				}
				len = stream.Read(_strTmpBuf, 0, (int)size);
				Sys.assert(len == size, "format is invalid.");
				return _encoder.GetString(_strTmpBuf, 0, (int)size);
			}
			else if (format >= CODE_NEGATIVE_FIX_NUM_LOWER_LIMIT)
			{
				// Casting to sbyte sign-extends the byte, e.g. 0xff gives -1 and 0xe0 gives -32.
				return (long)(sbyte)format;
			}
			else
			{
				byte[] binArray;
				byte[] binMap;
				byte[] binBoolean;
				switch ((byte)format)
				{
				// コード系.
				case CODE_NULL:
					{
						return null;
					}
				case CODE_INT32:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_INT32);
						Sys.assert(len == SIZEOF_INT32, "format is invalid.");
						// Only the top byte is sign-extended through sbyte and the lower three are
						// combined as unsigned, e.g. 0xff 0xff 0xff 0xfe gives -2.
						return (long)(sbyte)_tmpBuf[0] << 24 | (long)(Int32)_tmpBuf[1] << 16 | (long)(Int32)_tmpBuf[2] << 8 | (Int32)_tmpBuf[3];
					}
				case CODE_UINT32:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT32);
						Sys.assert(len == SIZEOF_UINT32, "format is invalid.");
						// All four bytes are unsigned here, so 0xffffffff comes back as 4294967295
						// rather than -1.
						return (long)(Int32)_tmpBuf[0] << 24 | (long)(Int32)_tmpBuf[1] << 16 | (long)(Int32)_tmpBuf[2] << 8 | (Int32)_tmpBuf[3];
					}
				case CODE_FALSE:
					{
						return false;
					}
				case CODE_TRUE:
					{
						return true;
					}

				// 文字列関連.
				case CODE_RAW8:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT8);
						Sys.assert(len == SIZEOF_UINT8, "format is invalid.");
						long byteCount = (Int32)_tmpBuf[0];
						if (byteCount > _strTmpBuf.Length)
						{
							_strTmpBuf = new byte[byteCount];
						}
						len = stream.Read(_strTmpBuf, 0, (int)byteCount);
						Sys.assert(len == byteCount, "format is invalid.");
						return _encoder.GetString(_strTmpBuf, 0, (int)byteCount);
					}
				case CODE_RAW16:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT16);
						Sys.assert(len == SIZEOF_UINT16, "format is invalid.");
						long byteCount = ((Int32)_tmpBuf[0] << 8 | (Int32)_tmpBuf[1]);
						if (byteCount > _strTmpBuf.Length)
						{
							_strTmpBuf = new byte[byteCount];
						}
						len = stream.Read(_strTmpBuf, 0, (int)byteCount);
						Sys.assert(len == byteCount, "format is invalid.");
						return _encoder.GetString(_strTmpBuf, 0, (int)byteCount);
					}
				case CODE_RAW32:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT32);
						Sys.assert(len == SIZEOF_UINT32, "format is invalid.");
						long byteCount = ((long)_tmpBuf[0] << 24 | (long)_tmpBuf[1] << 16 | (long)_tmpBuf[2] << 8 | (long)_tmpBuf[3]);
						// Rejects a 32-bit length larger than the bytes left in a seekable stream
						// before a buffer of that size is allocated.
						if (!isReadableLength(stream, byteCount, 1))
						{
							Sys.assert(false, "format is invalid.");
							return null;
						}
						if (byteCount > _strTmpBuf.Length)
						{
							_strTmpBuf = new byte[byteCount];
						}
						len = stream.Read(_strTmpBuf, 0, (int)byteCount);
						Sys.assert(len == byteCount, "format is invalid.");
						return _encoder.GetString(_strTmpBuf, 0, (int)byteCount);
					}

				// 構造体や配列.
				case CODE_ARRAY16:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT16);
						Sys.assert(len == SIZEOF_UINT16, "format is invalid.");
						long byteCount = ((Int32)_tmpBuf[0] << 8 | (Int32)_tmpBuf[1]);
						return deserializeArray(stream, byteCount);
					}
				case CODE_ARRAY32:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT32);
						Sys.assert(len == SIZEOF_UINT32, "format is invalid.");
						long byteCount = ((long)_tmpBuf[0] << 24 | (long)_tmpBuf[1] << 16 | (long)_tmpBuf[2] << 8 | (long)_tmpBuf[3]);
						return deserializeArray(stream, byteCount);
					}
				case CODE_MAP16:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT16);
						Sys.assert(len == SIZEOF_UINT16, "format is invalid.");
						long byteCount = ((Int32)_tmpBuf[0] << 8 | (Int32)_tmpBuf[1]);
						return deserializeMap(stream, byteCount);
					}
				case CODE_MAP32:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT32);
						Sys.assert(len == SIZEOF_UINT32, "format is invalid.");
						long byteCount = ((long)_tmpBuf[0] << 24 | (long)_tmpBuf[1] << 16 | (long)_tmpBuf[2] << 8 | (long)_tmpBuf[3]);
						return deserializeMap(stream, byteCount);
					}

				// バイナリ配列.
				case CODE_BIN8:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT8);
						Sys.assert(len == SIZEOF_UINT8, "format is invalid.");
						long byteCount = ((Int32)_tmpBuf[0]);
						binArray = new byte[byteCount];
						// Binary payloads are returned in a new array of exactly the encoded
						// length, not in a shared buffer.
						stream.Read(binArray, 0, (int)byteCount);
						return binArray;
					}
				case CODE_BIN16:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT16);
						Sys.assert(len == SIZEOF_UINT16, "format is invalid.");
						long byteCount = ((Int32)_tmpBuf[0] << 8 | (Int32)_tmpBuf[1]);
						binMap = new byte[byteCount];
						stream.Read(binMap, 0, (int)byteCount);
						return binMap;
					}
				case CODE_BIN32:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT32);
						Sys.assert(len == SIZEOF_UINT32, "format is invalid.");
						long byteCount = ((long)_tmpBuf[0] << 24 | (long)_tmpBuf[1] << 16 | (long)_tmpBuf[2] << 8 | (long)_tmpBuf[3]);
						if (!isReadableLength(stream, byteCount, 1))
						{
							Sys.assert(false, "format is invalid.");
							return null;
						}
						binBoolean = new byte[byteCount];
						stream.Read(binBoolean, 0, (int)byteCount);
						return binBoolean;
					}


				// 数値関連.
				case CODE_FLOAT:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_FLOAT);
						Sys.assert(len == SIZEOF_FLOAT, "format is invalid.");
						// A 32-bit float is widened to double so both float forms decode to the
						// same type.
						return (double)BitConverter.ToSingle(convEndian(_tmpBuf, SIZEOF_FLOAT), 0);
					}
				case CODE_DOUBLE:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_DOUBLE);
						Sys.assert(len == SIZEOF_DOUBLE, "format is invalid.");
						return BitConverter.ToDouble(convEndian(_tmpBuf, SIZEOF_DOUBLE), 0);
					}
				case CODE_UINT8:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT8);
						Sys.assert(len == SIZEOF_UINT8, "format is invalid.");
						return (long)(Byte)_tmpBuf[0];
					}
				case CODE_UINT16:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT16);
						Sys.assert(len == SIZEOF_UINT16, "format is invalid.");
						return (long)(Int32)_tmpBuf[0] << 8 | (Int32)_tmpBuf[1];
					}
				case CODE_UINT64:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_UINT64);
						Sys.assert(len == SIZEOF_UINT64, "format is invalid.");
						return (long)(Int32)_tmpBuf[0] << 56 | (long)(Int32)_tmpBuf[1] << 48 | (long)(Int32)_tmpBuf[2] << 40 | (long)(Int32)_tmpBuf[3] << 32
							| (long)(Int32)_tmpBuf[4] << 24 | (long)(Int32)_tmpBuf[5] << 16 | (long)(Int32)_tmpBuf[6] << 8 | (Int32)_tmpBuf[7];
					}
				case CODE_INT8:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_INT8);
						Sys.assert(len == SIZEOF_INT8, "format is invalid.");
						return (long)(sbyte)_tmpBuf[0];
					}
				case CODE_INT16:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_INT16);
						Sys.assert(len == SIZEOF_INT16, "format is invalid.");
						// Sign-extends the high byte only, e.g. 0xff 0x38 gives -200.
						return (long)(sbyte)_tmpBuf[0] << 8 | (Int32)_tmpBuf[1];
					}
				case CODE_INT64:
					{
						len = stream.Read(_tmpBuf, 0, SIZEOF_INT64);
						Sys.assert(len == SIZEOF_INT64, "format is invalid.");
						return (long)(sbyte)_tmpBuf[0] << 56 | (long)(Int32)_tmpBuf[1] << 48 | (long)(Int32)_tmpBuf[2] << 40 | (long)(Int32)_tmpBuf[3] << 32
							| (long)(Int32)_tmpBuf[4] << 24 | (long)(Int32)_tmpBuf[5] << 16 | (long)(Int32)_tmpBuf[6] << 8 | (Int32)_tmpBuf[7];
					}
				default:
					{
						// Format bytes with no case here, such as 0xc1 or the extension codes,
						// decode as null; no payload bytes are read for them.
						return null;
					}
				}
			}
		}
		private object deserializeArray(Stream stream, long len)
		{
			// Each element takes at least one byte, so a count larger than the remaining bytes is
			// rejected before the list is sized from it.
			if (!isReadableLength(stream, len, 1))
			{
				Sys.assert(false, "format is invalid.");
				return null;
			}
			List<object> arrayRet = new List<object>((int)len);
			for (long j = 0; j < len; j++)
			{
				arrayRet.Add(deserialize(stream));
			}
			return arrayRet;
		}
		private object deserializeMap(Stream stream, long len)
		{
			if (!isReadableLength(stream, len, 2))
			{
				Sys.assert(false, "format is invalid.");
				return null;
			}
			// deserialize body.
			Dictionary<string, object> mapRet = new Dictionary<string, object>((int)len);
			for (long j = 0; j < len; j++)
			{
				// The value is read even when the key is not a string, so the stream stays
				// aligned; such entries are dropped, and a repeated string key makes
				// Dictionary.Add throw.
				string key = deserialize(stream) as string;
				object val = deserialize(stream);
				if (key == null)
				{
					continue;
				}
				mapRet.Add(key, val);
			}
			return mapRet;
		}

		private bool isReadableLength(Stream stream, long count, long unitSize)
		{
			if (count < 0) return false;
			// For a non-seekable stream the remaining length is unknown, so only the int range
			// needed by the (int) casts is enforced.
			if (!stream.CanSeek) return count <= int.MaxValue;
			// Example: 10 bytes left with unitSize 2 allows at most 5 map entries, so a map32
			// header claiming 1000 fails.
			return count <= (stream.Length - stream.Position) / unitSize;
		}

		/// private variables.
		private Byte[] _tmpBuf = new Byte[TMP_BUFFER_SIZE];
		/// <summary>
		/// Starts at 1024 bytes and is replaced by a larger array when a string needs more, then
		/// kept for later strings.
		/// </summary>
		private Byte[] _strTmpBuf = new Byte[TMP_STR_BUFFER_SIZE];
	}

	// ===============================================
	// システム(public)
	// ===============================================
	/// <summary>
	/// Constructor.
	/// </summary>
	public MessagePack()
	{
	}

	/// <summary>
	/// サーバとの通信でシリアライズするよ.
	/// </summary>
	public static byte[] serialize(object obj)
	{
		// A top-level null gives null rather than the single 0xc0 byte.
		if (obj == null) return null;
		MessagePack.Serializer serializer = new MessagePack.Serializer();
		return serializer.serialize(obj);
	}
	public static object deserialize(byte[] buf)
	{
		// Null or empty input gives null, the same result as a decoded 0xc0.
		if (buf == null || buf.Length <= 0) return null;
		MessagePack.Deserializer deserializer = new MessagePack.Deserializer();
		return deserializer.deserialize(buf);
	}
}
