/*
 * Computes a relative path from a directory to a target by comparing their separator-split
 * segments, ignoring case.
 */
using System;

namespace Tc2AIWrapper.Utilities
{
	public class Registry
	{
		public static string RelativePathTo(string fromDirectory, string toPath) 
		{ 
			if (fromDirectory == null) 
				throw new ArgumentNullException("fromDirectory"); 

			if (toPath == null) 
				throw new ArgumentNullException("toPath"); 

			// The root check applies only when both paths are rooted. Different roots, such as two
			// different drives, return toPath unchanged.
			bool isRooted = System.IO.Path.IsPathRooted( fromDirectory ) && System.IO.Path.IsPathRooted( toPath ); 

			if( isRooted ) 
			{ 
				bool isDifferentRoot = string.Compare( System.IO.Path.GetPathRoot( fromDirectory ), System.IO.Path.GetPathRoot( toPath ), true ) != 0; 

				if( isDifferentRoot ) 
					return toPath; 
			} 

			System.Collections.Specialized.StringCollection relativePath = new System.Collections.Specialized.StringCollection(); 

			string[] fromDirectories = fromDirectory.Split( System.IO.Path.DirectorySeparatorChar ); 

			string[] toDirectories = toPath.Split( System.IO.Path.DirectorySeparatorChar ); 

			int length = Math.Min( fromDirectories.Length, toDirectories.Length ); 

			// Stays -1 when even the first segments differ, and in that case toPath is returned as
			// given.
			int lastCommonRoot = -1; 

			// find common root 
			for( int x = 0; x < length; x++ ) 
			{ 
				if( string.Compare( fromDirectories[x], toDirectories[x], true ) != 0 ) 
					break; 

				lastCommonRoot = x; 
			} 

			if( lastCommonRoot == -1 )
				return toPath;

			// add relative folders in from path 
			for( int x = lastCommonRoot + 1; x < fromDirectories.Length; x++ ) 
				if( fromDirectories[x].Length > 0 ) 
					relativePath.Add(".."); 

			// add to folders to path 
			for( int x = lastCommonRoot + 1; x < toDirectories.Length; x++ ) 
				relativePath.Add( toDirectories[x] ); 

			// create relative path 
			string[] relativeParts = new string[ relativePath.Count ]; 

			relativePath.CopyTo( relativeParts, 0 ); 

			// Worked example: from "C:\a\b" to "C:\a\c\d.txt". The common part ends at index 1,
			// "b" adds "..", then "c" and "d.txt" are appended, giving "..\c\d.txt".
			return string.Join( System.IO.Path.DirectorySeparatorChar.ToString(), relativeParts ); 
		} 
	}
}
