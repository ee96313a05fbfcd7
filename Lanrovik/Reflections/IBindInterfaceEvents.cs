using System;

namespace Lanrovik.Reflections {
	/// <summary> Event interface for FireBindEvents </summary>
	public interface IBindInterfaceEvents {
		/// <summary>
		/// The key goes by ref so the handler can replace the one the caller passed in.
		/// </summary>
		void getBindKey( Object forObject, ref Object key);
	}
}
