// Stand-in for UnityEngine.Networking's UnityWebRequest (GET, as used): the request runs through HttpClient; file:// addresses are read from disk.
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking {
	public class UnityWebRequest {
		static readonly HttpClient http = new HttpClient();
		public string url;
		public DownloadHandler downloadHandler = new DownloadHandler();

		public static UnityWebRequest Get(string uri) { return new UnityWebRequest { url = uri }; }

		public UnityWebRequestAsyncOperation Send() { return new UnityWebRequestAsyncOperation(Run()); }

		// Like Unity, an HTTP error status still gives its body; a failed connection leaves no data.
		async Task Run() {
			// A file:// address is read from disk, as the engine does.
			if (new System.Uri(url).IsFile) { downloadHandler.data = await System.IO.File.ReadAllBytesAsync(new System.Uri(url).LocalPath); return; }
			using (HttpResponseMessage r = await http.GetAsync(url))
				downloadHandler.data = await r.Content.ReadAsByteArrayAsync();
		}
	}

	public class DownloadHandler {
		public byte[] data;
		public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
	}

	// Done when the request's task has finished.
	public class UnityWebRequestAsyncOperation : AsyncOperation {
		readonly Task task;
		internal UnityWebRequestAsyncOperation(Task task) { this.task = task; }
		public override bool isDone { get { return task.IsCompleted; } }
	}
}
