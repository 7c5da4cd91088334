/*
 * Base for data drivers that record their driver kinds as bits in an enum bit set and return their
 * data objects through getDatas.
 */
using System.Collections.Generic;

/// <summary>
/// 数据驱动类
/// </summary>
public abstract class AbstractDriver
{
	public enum DRIVER_TYPE : int {
		MASTER = 0,
		LOCAL_SAVE,
		SERVER_SAVE,
 	};

	private EnumBit32<DRIVER_TYPE> _typeBits = new EnumBit32<DRIVER_TYPE>();
	public EnumBit32<DRIVER_TYPE> typeBits { get { return _typeBits; } }
	
	/// <summary>
	/// Asserts that the type list is non-null and non-empty, then raises the bit for each listed
	/// type.
	/// </summary>
	public AbstractDriver(params DRIVER_TYPE[] types) {
		Sys.assert(types != null, "types is null.");
		Sys.assert(types.Length > 0, "types is empty.");
		foreach(DRIVER_TYPE type in types) {
			_typeBits.up(type);
		}
	}
	
	public abstract List<AbstractData> getDatas();
}
