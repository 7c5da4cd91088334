/*
 * Converts paths between the full form based on Application.dataPath and the Assets-relative form,
 * creates directories, and lists files recursively while leaving out .meta files.
 */
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Collections.Generic;

public static class PathExtension {
  public static string toRelPath( string fullPath ) {
    return fullPath.Replace( Application.dataPath, "Assets" );
  }

  public static string toFullPath( string relPath ) {
    // The ^ anchor replaces only a leading Assets, whereas toRelPath replaces every occurrence of
    // dataPath.
    return Regex.Replace( relPath, "^Assets", Application.dataPath );
  }

  public static void createDirs( string fullPath ) {
    if ( string.IsNullOrEmpty( fullPath ) )
      return;

    // The last segment is always treated as a file name, so a directory path must end with a
    // separator to be created in full; CreateDirectory also makes any missing parent folders.
    string dirPath = fullPath;
    string fileName = Path.GetFileName( dirPath );
    if( !string.IsNullOrEmpty( fileName ) )
      dirPath = dirPath.Remove( dirPath.Length - fileName.Length );

    if( Directory.Exists( dirPath ) )
      return;

    Directory.CreateDirectory( dirPath );
  }

  // .metaファイル以外を配列化して返す
  public static string[] getFilesWithoutMeta( string dirFullPath, string separator = "/"){
    var d = new List<string>();

    if( Directory.Exists( dirFullPath ) ) {
      correctFilesWithoutMeta( dirFullPath, separator, d );
    }

    return d.ToArray();
  }

  // 再帰を用いて.metaファイル以外を配列化する
  private static void correctFilesWithoutMeta( string dir, string separator, List<string> dst ) {
    string[] files = Directory.GetFiles( dir );
    foreach ( string file in files ) {
      if( file.EndsWith( ".meta" ) )
        continue;
      dst.Add( file );
    }

    string[] dirs = Directory.GetDirectories( dir );
    foreach ( string nextDir in dirs ) {
      // nextDir plus separator becomes the prefix of the paths that GetFiles returns one level
      // down; each directory's files are added before those of its subfolders.
      correctFilesWithoutMeta( nextDir + separator, separator, dst );
    }
  }
}
