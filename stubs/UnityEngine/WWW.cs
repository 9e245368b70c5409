// Stand-in for Unity 4's WWW: a real HTTP GET on a background task; Host.WwwBase, when set, replaces the scheme,
// host and port of the URL so runs can point it at a local server.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly Task _task;
		byte[] _data;
		string _error;

		public WWW(string url)
		{
			this.url = url;
			_task = Task.Run(async () =>
			{
				try
				{
					string target = Host.WwwBase == null ? url : Host.WwwBase.TrimEnd('/') + new Uri(url).PathAndQuery;
					using (HttpResponseMessage r = await http.GetAsync(target))
					{
						_data = await r.Content.ReadAsByteArrayAsync();
						if (!r.IsSuccessStatusCode) _error = (int)r.StatusCode + " " + r.ReasonPhrase;
					}
				}
				catch (Exception e) { _error = e.Message; }
			});
		}

		public string url { get; private set; }
		public bool isDone { get { return _task.IsCompleted; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return isDone ? _error : null; } }
		public byte[] bytes { get { return isDone && _data != null ? _data : new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		internal void Wait() { _task.Wait(); }
		public void Dispose() { }
	}
}
