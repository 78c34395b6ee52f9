/*
 * Plays a MovieTexture once, with looping turned off, and either finishes at once or, when
 * finishOnVideoStopped is set, waits until the movie is no longer playing.
 */
namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory (ActionCategory.Movie)]
	[Tooltip ("Plays a Movie Texture. Use the Movie Texture in a Material, or in the GUI.")]
	public class PlayMovieTextureEX : FsmStateAction
	{
		[RequiredField]
		[ObjectType (typeof(UnityEngine.MovieTexture))]
		public FsmObject movieTexture;
		public FsmBool finishOnVideoStopped;

		FsmBool startedPlaying;
		UnityEngine.MovieTexture movie;
		
		public override void Reset ()
		{
			movieTexture = null;
			finishOnVideoStopped = true;
			startedPlaying = false;
		}
		
		public override void OnEnter ()
		{
			// A missing or wrong-type object leaves movie null; nothing plays, and with
			// finishOnVideoStopped set the action is not finished by OnUpdate.
			movie = movieTexture.Value as UnityEngine.MovieTexture;
			
			if (movie != null) {
				movie.loop = false;
				movie.Play ();
				startedPlaying = true;
			}
			if (!finishOnVideoStopped.Value)
				Finish ();
		}
		
		public override void OnUpdate ()
		{
			// The null check covers an action where startedPlaying was never assigned.
			if (startedPlaying != null && startedPlaying.Value && finishOnVideoStopped.Value && movie != null && !movie.isPlaying) {
				// Cleared so Finish is called only once per play.
				startedPlaying = false;
				Finish ();
			}
		}
		
		
	}
}
