namespace AlnoZa.AppFxApi
{
	/// <summary>An edition's additions to the main window: settings it decides and actions it takes.</summary>
	public interface IAppExtender
	{
		object Get(Defs.PN key);

		void DoAction(Defs.ACT action, object sender, object arg1, object arg2, object arg3);
	}
}
