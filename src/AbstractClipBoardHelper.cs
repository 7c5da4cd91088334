/*
 * Binds three static native clipboard functions from the AndroidSystemPlugin library: one
 * initializes, one writes text, one reads it back.
 */
using System.Runtime.InteropServices;

public class AbstractClipBoardHelper
{
	private const string DLL_NAME = "AndroidSystemPlugin";
		
	[DllImport(DLL_NAME)]
	public static extern void initClipBoard();
	
	[DllImport(DLL_NAME)]	
	public static extern void setTextClipBoard(string text);
		
	[DllImport(DLL_NAME)]	
	public static extern string getTextClipBoard();
}
