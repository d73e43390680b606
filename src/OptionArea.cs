/*
 * Mirrors ten boolean notice flags of the global config onto selectable LWF movies in one options
 * panel. setItem pushes the saved flags into the movies. Each e_*BT handler flips one movie's
 * selection on a tap or long press, then writes the new state to the matching config flag and
 * saves. The movie's selected state is read before the flag is written, so the display, not the
 * config, decides which way a toggle goes. The two agree as long as setItem ran after the movies
 * were built.
 */
using UnityEngine;


public class OptionArea : MonoBehaviour, UIReceiver
{
	/// <summary>
	/// Falls back to the LWFParts on the same GameObject in Awake when not assigned. Every method
	/// below dereferences it.
	/// </summary>
	public LWFParts lwfParts;

	public void UIReceiverReset() { }

	public GameObject getDelegateUIReceiver()
	{
		return null;
	}

	/// <summary>
	/// Read on every access, so each handler sees the current GlobalObject.Config rather than a
	/// reference taken earlier.
	/// </summary>
	private ConfigClass config { get { return GlobalObject.Config; } }


	void Awake()
	{
		if (lwfParts == null) {
			lwfParts = gameObject.GetComponent<LWFParts> ();
		}
	}

	/// <summary>
	/// Only ever selects movies: a false flag leaves its movie as it is. Movies must therefore
	/// start unselected for a false flag to show as off.
	/// </summary>
	public void setItem(string test)
	{
		if (config.noticeLife) {
			// Each movie is looked up by instance name, so these names must match the ones the
			// handlers below toggle.
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("lifeMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if (config.noticePassion) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("passionMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if (config.noticeMissionHelp) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("mission_helpMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if (config.noticeMissionComp) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("mission_compMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if (config.noticeFrined) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("friendMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if (config.noticeGreet) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("greetMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if (config.noticeMorning) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("morningMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if (config.noticeDay) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("dayMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if ( config.noticeNight) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("nightMC");
			lwfParts.setMovieSelected(mc,true);
		}
		if (config.noticeMidnight) {
			LWF.Movie mc = lwfParts.lwfSearchMovieInstance("midnightMC");
			lwfParts.setMovieSelected(mc,true);
		}
	}

	public void e_lifeBT(UIEvent ev)
	{
		// Only single taps and long presses toggle. Any other event kind returns before anything
		// changes, so nothing is saved for it.
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}
		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("lifeMC");
		bool isSelect = true;
		// Inverts the current display state: selected becomes false and unselected becomes true.
		// That same value is then stored in the flag.
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);

		config.noticeLife = isSelect;
		// Saves after each toggle, so every tap persists on its own.
		config.Save();
	}

	public void e_passionBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}

		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("passionMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		config.noticePassion = isSelect;
		config.Save();
	}

	public void e_mission_helpBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}

		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("mission_helpMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		config.noticeMissionHelp = isSelect;
		config.Save();
	}

	public void e_mission_compBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}

		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("mission_compMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		config.noticeMissionComp = isSelect;
		config.Save();
	}

	public void e_friendBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}

		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("friendMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		// Writes noticeFrined, the same flag setItem reads to select friendMC.
		config.noticeFrined = isSelect;
		config.Save();
	}

	public void e_greetBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}

		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("greetMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		config.noticeGreet = isSelect;
		config.Save();
	}

	public void e_morningBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}

		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("morningMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		config.noticeMorning = isSelect;
		config.Save();
	}

	public void e_dayBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}


		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("dayMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		config.noticeDay = isSelect;
		config.Save();
	}

	public void e_nightBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}
		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("nightMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		config.noticeNight = isSelect;
		config.Save();
	}

	public void e_midnightBT(UIEvent ev)
	{
		if (!ev.singleTapEventp() && ! ev.longPressEventp()) {
			return;
		}
		LWF.Movie mc = lwfParts.lwfSearchMovieInstance("midnightMC");
		bool isSelect = true;
		if (lwfParts.movieSelectedp(mc)) { 
			isSelect = false; 
		}
		lwfParts.setMovieSelected(mc,isSelect);
		config.noticeMidnight = isSelect;
		config.Save();
	}

}
