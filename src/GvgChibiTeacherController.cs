/*
 * Switches a chibi teacher LWF animation between poses and starts one action on four child clips.
 * Every method except Invisible stops the parent clip teacherMC on a pose label (dance, sing or
 * band), runs the LWF at once, then looks up teacherMC1 to teacherMC4 and starts the same label
 * (appear, animStart or disappear) on each. Invisible only stops the parent on the empty label.
 */
using UnityEngine;
using LWF;

public class GvgChibiTeacherController : MonoBehaviour {

	/// <summary>
	/// LWF container holding teacherMC and its numbered children; every method reads it with no
	/// null check, so it must be assigned before any call.
	/// </summary>
	public LWFParts chibiteacher;

	public void Invisible() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("empty");
		// Runs the LWF immediately so the stop on empty shows without waiting for the next update.
		chibiteacher.lwfObject.lwf.ForceExec();
	}

	public void AppearVit() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("dance");
		// Executing before the search lets the child lookups run against the pose just set.
		chibiteacher.lwfObject.lwf.ForceExec();
		// Counts 1 to 4 inclusive, building the names teacherMC1 through teacherMC4; the local
		// teacherMC is reused to hold each child in turn.
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("appear");
		}
	}

	public void AppealVit() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("dance");
		chibiteacher.lwfObject.lwf.ForceExec();
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("animStart");
		}
	}

	public void DisappearVit() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("dance");
		chibiteacher.lwfObject.lwf.ForceExec();
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("disappear");
		}
	}

	public void AppearInt() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		// Same sequence as the dance variants but with the sing pose; the Chr variants below use
		// band.
		teacherMC.GotoAndStop("sing");
		chibiteacher.lwfObject.lwf.ForceExec();
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("appear");
		}
	}

	public void AppealInt() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("sing");
		chibiteacher.lwfObject.lwf.ForceExec();
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("animStart");
		}
	}

	public void DisappearInt() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("sing");
		chibiteacher.lwfObject.lwf.ForceExec();
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("disappear");
		}
	}

	public void AppearChr() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("band");
		chibiteacher.lwfObject.lwf.ForceExec();
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("appear");
		}
	}

	public void AppealChr() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("band");
		chibiteacher.lwfObject.lwf.ForceExec();
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("animStart");
		}
	}

	public void DisappearChr() {
		var teacherMC = chibiteacher.lwfSearchMovieInstance("teacherMC");
		teacherMC.GotoAndStop("band");
		chibiteacher.lwfObject.lwf.ForceExec();
		for(int i = 1 ; i <= 4 ; i++) {
			var maicoMC = "teacherMC" + i;
			teacherMC = chibiteacher.lwfSearchMovieInstance( maicoMC );
			teacherMC.GotoAndPlay("disappear");
		}
	}

}
