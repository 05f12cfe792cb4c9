// Stand-in for UnityHTTP (HTTP.Request and HTTP.Response): a request is sent with HttpClient in the
// background; isDone turns true when it has been answered or has failed (status 0, empty text).
// LocalHost, a setting, points every request at this machine (a test's local listener).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace HTTP
{
	public class Request
	{
		/// <summary>Set by a test, e.g. "http://127.0.0.1:8080": it takes the place of each request's
		/// scheme, host and port.</summary>
		public static string LocalHost;

		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

		readonly string method;
		readonly string uri;
		volatile bool done;

		public Response response;

		public Request(string method, string uri)
		{
			this.method = method;
			this.uri = uri;
		}

		public bool isDone { get { return done; } }

		/// <summary>Sends the request; onDone runs on the background thread when it is answered.</summary>
		public void Send(Action<Request> onDone)
		{
			Uri target = new Uri(uri);
			if (LocalHost != null)
			{
				target = new Uri(new Uri(LocalHost), target.PathAndQuery);
			}
			Task.Run(async () =>
			{
				Response answer = new Response();
				try
				{
					using (HttpResponseMessage message = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), target)))
					{
						answer.status = (int)message.StatusCode;
						answer.Text = await message.Content.ReadAsStringAsync();
					}
				}
				catch (Exception)
				{
					// Nothing answered: status stays 0.
				}
				response = answer;
				done = true;
				if (onDone != null)
				{
					onDone(this);
				}
			});
		}
	}

	public class Response
	{
		/// <summary>The HTTP status code, 0 when nothing answered.</summary>
		public int status;
		public string Text = string.Empty;
	}
}
