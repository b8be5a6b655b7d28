/*
 * Growable byte buffer where Count tracks how many leading bytes of the backing array are in use.
 * Add appends after them, growing the array first through EnsureCapacity. DropFirstBytes removes
 * bytes from the front by copying the rest into a new array sized exactly to what remains.
 */
using System;

namespace UnitDriverCommon
{
	public class DynamicBuffer
	{
		public int Count { get; set; }

		/// <summary>
		/// The backing array can be longer than Count; only its first Count bytes hold data.
		/// </summary>
		public byte[] UnderlyingBuffer
		{
			get { return m_bytes; }
		}

		public byte this[int index]
		{
			get
			{
				if (index < 0 || index >= Count)
				{
					throw new ArgumentOutOfRangeException();
				}
				return m_bytes[index];
			}
			set
			{
				if (index < 0 || index >= Count)
				{
					throw new ArgumentOutOfRangeException();
				}
				m_bytes[index] = value;
			}
		}

		public DynamicBuffer(int initialSize)
		{
			m_bytes = new byte[initialSize];
		}

		public void Add(byte[] addedBytes)
		{
			Add(addedBytes, addedBytes.Length);
		}

		public void Add(byte[] addedBytes, int addedByteCount)
		{
			EnsureCapacity(Count + addedByteCount);
			Array.Copy(addedBytes, 0, m_bytes, Count, addedByteCount);
			Count += addedByteCount;
		}

		public void DropFirstBytes(int byteCountToDrop)
		{
			if (byteCountToDrop <= 0)
			{
				return;
			}
			if (byteCountToDrop >= Count)
			{
				// Dropping more bytes than Count empties the buffer rather than throwing.
				byteCountToDrop = Count;
			}
			var sizedBuffer = new byte[Count - byteCountToDrop];
			Array.Copy(m_bytes, byteCountToDrop, sizedBuffer, 0, sizedBuffer.Length);
			m_bytes = sizedBuffer;
			Count -= byteCountToDrop;
		}

		public void SetCapacity(int capacity)
		{
			if (m_bytes.Length >= capacity)
			{
				return;
			}
			if (capacity < Count)
			{
				throw new ArgumentException("Can't reduce capacity of DynamicBuffer.");
			}
			var newBuffer = new byte[capacity];
			Array.Copy(m_bytes, 0, newBuffer, 0, Count);
			m_bytes = newBuffer;
		}

		public void EnsureCapacity(int min)
		{
			if (m_bytes.Length >= min)
			{
				return;
			}
			// Growth doubles the current length, or starts at 4 from an empty array, and uses min
			// if that is larger; e.g. length 8 with min 20 gives 16, which is then raised to 20.
			var num = m_bytes.Length == 0 ? 4 : m_bytes.Length * 2;
			if (num < min)
			{
				num = min;
			}
			SetCapacity(num);
		}

		private byte[] m_bytes;
	}
}
