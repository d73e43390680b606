// Stand-in for the device's local notifications (MobileLocalNotification): keeps the settings, schedules nothing.
public class MobileLocalNotification
{
	public static readonly MobileLocalNotification Instance = new MobileLocalNotification();

	public bool enable_push_apmax;
	public bool enable_push_bpmax;
	public bool enable_push_fesstart;
	public int TimeToStartAP;
	public int TimeToStartBP;
	public int TimeIDToSchoolFestival1;
	public int TimeIDToSchoolFestival2;
	public float TimeToSchoolFestival1;
	public float TimeToSchoolFestival2;
}
