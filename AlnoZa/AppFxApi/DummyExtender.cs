namespace AlnoZa.AppFxApi
{
	/// <summary>The extender of a program without an edition: it decides nothing and does nothing.</summary>
	public class DummyExtender : IAppExtender
	{
		public object Get(Defs.PN key) { return null; }

		public void DoAction(Defs.ACT action, object sender, object arg1, object arg2, object arg3) { }
	}
}
