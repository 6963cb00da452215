// Stand-in for the response class of the small HTTP library the game uses (library not rebuilt):
// the status code and body of an answer.
using System.Text;

namespace HTTP
{
	public class Response
	{
		public int status;
		public byte[] bytes;

		public Response(int status, byte[] bytes)
		{
			this.status = status;
			this.bytes = bytes ?? new byte[0];
		}

		public string Text { get { return Encoding.UTF8.GetString(bytes); } }
	}
}
