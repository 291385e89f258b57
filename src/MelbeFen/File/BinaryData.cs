/*
 * Keeps bytes in a list with one read cursor. Reads advance the cursor and combine bytes
 * little-endian, while writes always append at the end whatever the cursor position. Strings are
 * stored as a 2-byte byte count followed by UTF-8.
 */
using System.Collections.Generic;
using System.Text;

namespace MelbeFen.File
{
	/// <summary>
	/// バイナリデータ（リトルエンディアン）。終端を越えた読み込みは 0xFF を返す
	/// </summary>
	public class BinaryData
	{
		private List<byte> mData = new List<byte>();
		private int mPos = 0;

		public BinaryData() { }
		public BinaryData(string path)
		{
			mData.AddRange(System.IO.File.ReadAllBytes(path));
		}

		public int ByteSize { get { return mData.Count; } }
		public bool IsEOF { get { return mPos >= mData.Count; } }

		private uint read_(int size)
		{
			uint ret = 0;
			for (int i = 0; i < size; ++i, ++mPos)
			{
				// Past the end each missing byte counts as 0xFF: readUnSigned2byte then gives
				// 65535 and readSigned2byte gives -1.
				uint b = mPos < mData.Count ? mData[mPos] : 0xFFu;
				// The first byte is the lowest, so bytes 0x34, 0x12 give 0x1234.
				ret |= b << (8 * i);
			}
			return ret;
		}
		private void write_(long value, int size)
		{
			for (int i = 0; i < size; ++i)
			{
				// Only the low bytes are kept, so writeUnSigned4byte(-1) writes FF FF FF FF.
				mData.Add((byte)(value >> (8 * i)));
			}
		}

		public int readSigned1byte() { return (sbyte)read_(1); }
		public int readSigned2byte() { return (short)read_(2); }
		public int readUnSigned1byte() { return (int)read_(1); }
		public int readUnSigned2byte() { return (int)read_(2); }
		public uint readUnSigned4byte() { return read_(4); }

		public void writeUnSigned1byte(int value) { write_(value, 1); }
		public void writeUnSigned4byte(long value) { write_(value, 4); }

		// 2byte の長さ + UTF-8
		public string readString()
		{
			// The prefix counts bytes, not characters: "あ" is stored as length 3 followed by three
			// bytes.
			int length = readUnSigned2byte();
			var bytes = new byte[length];
			for (int i = 0; i < length; ++i) { bytes[i] = (byte)read_(1); }
			return Encoding.UTF8.GetString(bytes);
		}
		public void writeString(string value)
		{
			byte[] bytes = Encoding.UTF8.GetBytes(value);
			write_(bytes.Length, 2);
			mData.AddRange(bytes);
		}

		public void save(string path)
		{
			System.IO.File.WriteAllBytes(path, mData.ToArray());
		}
	}
}
