/*
 * Delegate types for parameterless callbacks and callbacks that take or return a boolean.
 */
namespace WELSANIA.Core {
	public delegate void Func();
	public delegate void SimpleEvent();
	public delegate void FuncBool(bool boolean);
	public delegate bool FuncBoolR();
}
