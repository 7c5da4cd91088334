/*
 * Runs helper executables from a tools/Console folder beside the project and parses their standard
 * output. The wrappers named after svn commands build a path list, a file-to-revision table or a
 * revision number, and upload passes three arguments through. Each wrapper quotes its arguments
 * with quoteArg, resolves the executable via calcConsole from Application.dataPath, and runs it
 * synchronously through calc, which blocks until the process exits. Empty output makes the list
 * and table wrappers return null rather than an empty collection.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;

public static class ConsoleCmd {

	/// <summary>
	/// Each output line whose extension equals ignoreExt (compared case-sensitively and including
	/// the dot, for example ".meta") is skipped; the remaining lines lose any "Index: " text.
	/// </summary>
	public static List<string> svnDiffLocal( string fullPath, string ignoreExt ) {
		string arg = quoteArg( fullPath );

		string output;
		calcConsole( "svn_diff_local_files", arg, out output );
		if ( string.IsNullOrEmpty( output ) ) {
			return null;
		}
		List<string> files = new List<string>();

		using ( StringReader sr = new StringReader( output ) ) {
			while ( sr.Peek() > -1 ) {
				string line = sr.ReadLine();
				if ( Path.GetExtension( line ).Equals( ignoreExt ) ) {
					continue;
				}

				files.Add( line.Replace( "Index: ", string.Empty ) );
			}
		}

		return files;
	}

	/// <summary>
	/// Parses the output the same way as svnDiffLocal, with the two revisions passed as extra
	/// quoted arguments.
	/// </summary>
	public static List<string> svnDiffFiles( string fullPath, string startRev, string endRev, string ignoreExt ) {
		string arg = quoteArg( fullPath ) + " " + quoteArg( startRev ) + " " + quoteArg( endRev );

		string output;
		calcConsole( "svn_diff_files", arg, out output );
		if ( string.IsNullOrEmpty( output ) ) {
			return null;
		}
		List<string> files = new List<string>();

		using ( StringReader sr = new StringReader( output ) ) {
			while ( sr.Peek() > -1 ) {
				string line = sr.ReadLine();
				if ( Path.GetExtension( line ).Equals( ignoreExt ) ) {
					continue;
				}

				files.Add( line.Replace( "Index: ", string.Empty ) );
			}
		}

		return files;
	}

	public static Hashtable svnLsRv( string fullDir, string ignoreExt ) {
		string arg = quoteArg( fullDir ) + " " + quoteArg( ignoreExt );

		string output;
		calcConsole( "svn_ls_Rv", arg, out output );
		if ( string.IsNullOrEmpty( output ) ) {
			return null;
		}
		Hashtable dic = new Hashtable();

		using ( StringReader sr = new StringReader( output ) ) {
			while ( sr.Peek() > -1 ) {
				string line = sr.ReadLine();
				// Lines are split on spaces with empty entries dropped. The first token is the
				// revision and the last is the file name, so a name containing spaces keeps only
				// its final word, and lines with fewer than two tokens are skipped.
				string[] strs = line.Split( new char[]{ ' ' }, StringSplitOptions.RemoveEmptyEntries );
				int count = strs.Length;
				if ( count < 2 ) {
					continue;
				}
				string rev = strs[ 0 ];
				string fileName = strs[ count - 1 ];

				if ( Path.GetExtension( fileName ).Equals( ignoreExt ) ) {
					continue;
				}

				// Hashtable.Add throws if the same file name appears twice.
				dic.Add( fileName, rev );
			}
		}

		return dic;
	}

	public static uint svnversion( string fullPath ) {
		string output;
		calcConsole( "svnversion", quoteArg( fullPath ), out output );
		uint rev;
		// Any output that is not a plain unsigned integer (surrounding whitespace allowed) yields
		// 0.
		if ( uint.TryParse( output, out rev ) ) {
			return rev;
		}
		return 0;
	}

	public static bool upload( string url, string dstFullPath, string srcFullPath ) {
		// Arguments go out in the order url, source, destination, which differs from the parameter
		// order.
		string arg = quoteArg( url ) + " " + quoteArg( srcFullPath ) + " " + quoteArg( dstFullPath );
		
		string output;
		// The result comes from calc and the output text is dropped.
		bool result = calcConsole( "upload", arg, out output );
		return result;
	}


	/// <summary>
	/// Runs the executable with stdout redirected and no window and returns its full output; the
	/// exit code is never read, so any process that starts and exits reports true.
	/// </summary>
	public static bool calc( string fullPath, string args, out string output ) {
		output = string.Empty;
		if ( string.IsNullOrEmpty( fullPath ) ) {
			Sys.assert( false, "calc path is empty." );
			return false;
		}

		bool isSuccess = true;
		using ( Process p = new Process() ) {
			p.StartInfo.FileName = fullPath;
			p.StartInfo.Arguments = args;
			p.StartInfo.CreateNoWindow = true;
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardOutput = true;

			if ( !p.Start() ) {
				return false;
			}

			StreamReader sr = p.StandardOutput;
			
			// Reading all of stdout before WaitForExit stops a child that fills the pipe buffer
			// from blocking forever.
			output = sr.ReadToEnd();

			p.WaitForExit();
			p.Close();
		}
		
		return isSuccess;
	}

	static bool calcConsole( string procName, string args, out string output ) {
		string fullPath = Application.dataPath;
		// For example, a dataPath ending in /prj/Assets becomes .../tools/Console/svnversion; a
		// dataPath without that segment is used unchanged as the executable path.
		fullPath = fullPath.Replace( "/prj/Assets", "/tools/Console/" + procName );
		return calc( fullPath, args, out output );
	}

	/// <summary>
	/// Wraps the value in double quotes using the usual Windows command-line escaping: backslashes
	/// are doubled only before a quote or the closing quote, and each embedded quote gets one
	/// escaping backslash. For example, C:\dir\ becomes "C:\dir\\" and a"b becomes "a\"b"; null or
	/// empty becomes "".
	/// </summary>
	static string quoteArg( string arg ) {
		if ( string.IsNullOrEmpty( arg ) ) {
			return "\"\"";
		}

		StringBuilder sb = new StringBuilder( "\"" );
		int backslashes = 0;
		foreach ( char c in arg ) {
			if ( c == '\\' ) {
				backslashes++;
				continue;
			}
			if ( c == '"' ) {
				sb.Append( '\\', backslashes * 2 + 1 );
			}
			else {
				sb.Append( '\\', backslashes );
			}
			backslashes = 0;
			sb.Append( c );
		}
		sb.Append( '\\', backslashes * 2 );
		sb.Append( '"' );
		return sb.ToString();
	}
}
