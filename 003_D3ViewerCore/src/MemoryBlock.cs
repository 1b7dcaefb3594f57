using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
///  ласс, хран€щий информацию о выделенных блоках пам€ти
/// </summary>
///
partial class MemoryBlock
{
	/// <summary>
	/// Settable because Reallocate moves blocks. Holders must re-read Address after Reallocated.
	/// </summary>
	private IntPtr					address;
	private UInt32					size;
	/// <summary>
	/// Records the creating call stack for every block built, including the probe blocks
	/// SearchEmptyBlock returns.
	/// </summary>
	private StackTrace				stackTrace;


	/// <summary>
	///  онструктор
	/// <param name="_address"> јдрес блока</param> 
	/// <param name="_size"> –азмер блока</param> 
	/// </summary>
	public MemoryBlock(IntPtr _address, UInt32 _size)
	{
		this.address = _address;
		this.size = _size;

		// получение стека вызвавших создание блока методов
		this.stackTrace = new StackTrace();
	}

	/// <summary>
	///  освобождает блок пам€ти и объект класса
	/// </summary>
	public void FreeAndDispose()
	{
		GC.SuppressFinalize(this);
		MemoryBlock_Finalizer();
	}

	private void MemoryBlock_Finalizer()
	{
		DibMemoryManager.Free(this);
	}


	/// <summary>
	///  св-во - адрес выделенного блока
	/// </summary>
	public IntPtr Address
	{
		set
		{
			address = value;
		}
		get
		{
			return (this.address);
		}
	}

	/// <summary>
	///  св-во - размер выделенного блока
	/// </summary>
	public UInt32 Size
	{
		get
		{
			return (this.size);
		}
	}

	/// <summary>
	///  сравнивает два блока пам€ти
	/// </summary>
	/// <param name="_x">¬-й блок пам€ти дл€ срав-€</param>
	/// <param name="_y">’-й блок пам€ти дл€ срав-€</param>
	/// <returns></returns>
	static public int Compare(MemoryBlock _x, MemoryBlock _y)
	{
	    // Compared as Int64 so addresses order correctly across the whole range. allocations is
	    // kept in this ascending order, which the gap search and compaction rely on.
	    Int64 x = _x.address.ToInt64();
	    Int64 y = _y.address.ToInt64();

		if (x < y)
			return(-1);

		if (x == y)
			return(0);

		return(+1);

	}

	
}

/// <summary>
///  ласс дл€ управлени€ пам€тью
/// </summary>
class DibMemoryManager
{
	private static IntPtr address = (IntPtr)0;
	private static int size = 0;

	private static List<MemoryBlock> allocations = new List<MemoryBlock>();

	private static EventHandler m_evReallocated;

	private static class NativeMethods
	{
		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr VirtualAlloc(IntPtr lpAddress, UIntPtr dwSize, uint flAllocationType, uint flProtect);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool VirtualLock(IntPtr lpAddress, UIntPtr dwSize);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool VirtualUnlock(IntPtr lpAddress, UIntPtr dwSize);

		[DllImport("kernel32.dll", SetLastError = true)]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool VirtualFree(IntPtr lpAddress, UIntPtr dwSize, uint dwFreeType);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);

		[DllImport("kernel32.dll", SetLastError = true)]
		public static extern IntPtr GlobalFree(IntPtr hMem);
	}

	/// <summary>
	///  событие реаллокации
	/// </summary>
	public static event EventHandler Reallocated
	{
		// Synchronized on a static accessor locks the type, so concurrent add and remove don't
		// lose a handler.
		[MethodImpl(MethodImplOptions.Synchronized)]
		add
		{
			m_evReallocated = (EventHandler)Delegate.Combine(m_evReallocated, value);
		}
		[MethodImpl(MethodImplOptions.Synchronized)]
		remove
		{
			m_evReallocated = (EventHandler)Delegate.Remove(m_evReallocated, value);
		}
	}

	/// <summary>
	/// A nonzero size switches Allocate and Free to pool mode, and a second call throws. 0x1000 is
	/// MEM_COMMIT and 4 is PAGE_READWRITE.
	/// </summary>
	public	static void Initialize(UInt32 _size)
	{
		IntPtr	ptr = (IntPtr)0;

		if (size != 0)
		{
			throw new InvalidOperationException();
		}
		else
		{
			ptr = NativeMethods.VirtualAlloc(IntPtr.Zero, (UIntPtr)_size, 0x1000u, 4u);

			if (ptr == IntPtr.Zero)
			{
				throw new OutOfMemoryException();
			}
			else
			{
				NativeMethods.VirtualLock(ptr, (UIntPtr)_size);
				address = ptr;
				size = (int)_size;
			}
		}
	}

	/// <summary>
	///  уничтожает пам€ть
	/// </summary>
	public static void Uninitialize()
	{
		if (size == 0)
			throw new InvalidOperationException();

		// Unlock, then decommit (MEM_DECOMMIT), then release (MEM_RELEASE). Release requires size
		// zero and the base address.
		NativeMethods.VirtualUnlock( address, (UIntPtr)(uint)size );
		NativeMethods.VirtualFree( address, (UIntPtr)(uint)size, 0x4000u );
		NativeMethods.VirtualFree( address, UIntPtr.Zero, 0x8000u);
		address = IntPtr.Zero;
		size = 0;
	}

	/// <summary>
	///  выдел€ет блок пам€ти
	/// </summary>
	/// <param name="_size">–азмер блока дл€ выделени€</param>
	public static MemoryBlock Allocate(UInt32 _size)
	{
		// Pool mode places blocks in the VirtualAlloc region. Otherwise each block is its own
		// zero-filled GlobalAlloc (flag 64, GMEM_ZEROINIT).
		if (size != 0)
		{
			MemoryBlock block = DibMemoryManager.SearchEmptyBlock(_size);

			if (block == null)
			{
				// No gap fits, so compact everything to the front and search once more. This moves
				// existing blocks.
				DibMemoryManager.Reallocate();

				block = DibMemoryManager.SearchEmptyBlock(_size);

				if (block == null)
				{
					throw new OutOfMemoryException();
				}
			}

			// The found gap block is only a probe. The new block gets the requested size, and the
			// list is re-sorted by address.
			MemoryBlock block2 = new MemoryBlock(block.Address, _size);
			allocations.Add(block2);
			allocations.Sort(MemoryBlock.Compare);
			return block2;
		}

		IntPtr newAddress = NativeMethods.GlobalAlloc(64u, (UIntPtr)_size);

		if (newAddress != (IntPtr)0)
		{
			MemoryBlock block3 = new MemoryBlock(newAddress, _size);
			allocations.Add(block3);
			allocations.Sort(MemoryBlock.Compare);
			return block3;
		}

		throw new OutOfMemoryException();

	}

	/// <summary>
	///  освобождает выделенный блок пам€ти
	/// </summary>
	/// <param name="_allocation">¬ыделенный блок пам€ти</param>
	public static void Free(MemoryBlock _allocation)
	{
		// In pool mode freeing only drops the block from the list, leaving its bytes as a gap. A
		// block not in the list is ignored.
		if (size != 0)
		{
			if (allocations.Contains(_allocation))
			{
				allocations.Remove(_allocation);
			}
		}
		else
		{
			NativeMethods.GlobalFree(_allocation.Address);
			if (allocations.Contains(_allocation))
			{
				allocations.Remove(_allocation);
			}
		}
	}

	/// <summary>
	///  приводит в пор€док пам€ть
	/// </summary>
	public static void Reallocate()
	{
		if (size != 0)
		{
			IntPtr address = DibMemoryManager.address;
			// Slides each block down to the end of the previous one. With the pool at 1000, blocks
			// at 1000 (size 100) and 1300 (size 50) become 1000 and 1100, ending at 1150.
			for (int i = 0; i < allocations.Count; i++)
			{
				MemoryBlock allocation = allocations[i];
				if (allocation.Address != address)
				{
					DibMemoryManager.Move(allocation, address);
				}
				address = new IntPtr(allocation.Address.ToInt64() + allocation.Size);
			}
			if (m_evReallocated != null)
			{
				if (m_evReallocated != null)
				{
					// Sender is null; subscribers must re-read addresses of their blocks.
					m_evReallocated(null, EventArgs.Empty);
				}
			}
		}
	}

	/// <summary>
	/// возвращает значение - инициализирована ли пам€ть
	/// </summary>
	static private bool IsInitialized()
	{
		return size != 0;
	}

	/// <summary>
	///  ищет свободный блок пам€ти
	/// </summary>
	/// <param name="_size">–азмер блока</param>
	static private MemoryBlock SearchEmptyBlock(UInt32 _size)
	{
		// First fit: the gap before each block runs from the end of the previous block. With the
		// pool at 1000 and the first block at 1200, the gap is 200.
		IntPtr address = DibMemoryManager.address;

		for (int i = 0; i < allocations.Count; i++)
		{
			MemoryBlock allocation = allocations[i];
			IntPtr blockAddress = allocation.Address;

			UInt32 _size2 = (UInt32)(blockAddress.ToInt64() - address.ToInt64());
			if (_size2 >= _size)
			{
				return new MemoryBlock(address, _size2);
			}
			address = new IntPtr(blockAddress.ToInt64() + allocation.Size);
		}

		// Tail gap, which is pool start + pool size - end of last block. Pool 1000 of size 500
		// with the last block ending at 1400 leaves 100.
		UInt32 _size3 = (UInt32)(DibMemoryManager.address.ToInt64() + (size - address.ToInt64()));
		if (_size3 >= _size)
		{
			return new MemoryBlock(address, _size3);
		}
		return null;
	}

	/// <summary>
	///  перемещает содержимое блока пам€ти на новый адрес
	/// </summary>
	/// <param name="_allocation">—одержимое блока</param>
	/// <param name="_newAddress">Ќовый адрес блока</param>
	unsafe static private void Move(MemoryBlock _allocation, IntPtr _newAddress)
	{
		Byte* stc = (Byte*)_allocation.Address.ToPointer();
		Byte* toc = (Byte*)_newAddress.ToPointer();

		// Forward byte copy; overlap is harmless because Reallocate only moves a block to a lower
		// address.
		for (UInt32 i = 0; i < _allocation.Size; i++)
		{
		    toc[i] = stc[i];
		}

		_allocation.Address = _newAddress;
	}
}
