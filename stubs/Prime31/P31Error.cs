// Stand-in for the Prime31 plugins' error type (P31Error): the sign-in and dialog failures of the
// Facebook stand-in carry one. No such service is rebuilt.
namespace Prime31
{
	public class P31Error
	{
		public string message;

		public P31Error(string message)
		{
			this.message = message;
		}

		public override string ToString()
		{
			return message;
		}
	}
}
