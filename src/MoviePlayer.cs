/*
 * Plays one full-screen movie through Handheld.PlayFullScreenMovie, using the scaling, control and
 * background settings in a MovieInfo. It keeps a finish callback and calls it when
 * OnApplicationPause reports that the application has resumed, so resuming is taken as the end of
 * the movie.
 */
using UnityEngine;
using System;

public class MoviePlayer : MonoBehaviour {

	public class MovieInfo {
		/// <summary>
		/// Defaults: aspect fit, cancel on input and a black background, unless changed through the
		/// properties.
		/// </summary>
		private FullScreenMovieScalingMode _scalingMode = FullScreenMovieScalingMode.AspectFit;
		private FullScreenMovieControlMode _controlMode = FullScreenMovieControlMode.CancelOnInput;
		private Color                      _backColor   = Color.black;
		private String                     _fileName    = String.Empty;

		public MovieInfo( String fileName ) {
			// The check only rejects an empty string.
			Sys.assert( fileName != String.Empty, "file name is nothing." );
			this._fileName = fileName;
		}

		public String fileName					{ get { return _fileName; } }

		public Color backColor					{ get { return _backColor; }	set { _backColor   = value; } }

		public FullScreenMovieControlMode controlMode	{ get { return _controlMode; }	set { _controlMode = value; } }

		public FullScreenMovieScalingMode scalingMode	{ get { return _scalingMode; }	set { _scalingMode = value; } }
	}

	private Action _finishedMovieCallback = null;
	private MovieInfo _movieInfo = null;

	public void play( MovieInfo movieInfo, Action finishedMovieCallback = null ) {
		// With a null movieInfo nothing is played and the earlier callback stays stored.
		if( movieInfo == null ) return;
		this._movieInfo = movieInfo;
		this._finishedMovieCallback = finishedMovieCallback;
		Handheld.PlayFullScreenMovie( movieInfo.fileName, movieInfo.backColor, movieInfo.controlMode, movieInfo.scalingMode );
	}

	private void OnApplicationPause( bool pauseStatus ) {
		// Pausing is ignored; only resuming (false) counts as the movie having finished.
		if( pauseStatus ) return;
		finishedMovie();
	}

	private void finishedMovie() {
		if( _finishedMovieCallback == null ) return;
		_finishedMovieCallback();
	}

}
