// Stand-in for the catalogue server: pages of the items in items/items.json and their files, on 127.0.0.1.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public static class ItemServer
{
    public static void Main(string[] args)
    {
        int port = 8085;
        int i = Array.IndexOf(args, "--port");
        if (i >= 0 && i + 1 < args.Length)
        {
            port = int.Parse(args[i + 1]);
        }
        Start(port, null);
        Console.WriteLine("Item server on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public static HttpListener Start(int port, string itemsFolder)
    {
        string folder = itemsFolder ?? Path.Combine(AppContext.BaseDirectory, "items");
        JsonArray items = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "items.json"))).AsArray();
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Thread thread = new Thread(() =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    Answer(context, items, folder, "http://127.0.0.1:" + port + "/");
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        });
        thread.IsBackground = true;
        thread.Start();
        return listener;
    }

    static void Answer(HttpListenerContext context, JsonArray items, string folder, string root)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        string path = request.Url.AbsolutePath;
        byte[] body = null;
        if (path == "/services/voxelColoring3D/items")
        {
            string cursor = request.QueryString["endCursor"] ?? "";
            int after;
            int size;
            int.TryParse(cursor, out after);
            if (!int.TryParse(request.QueryString["pageSize"], out size))
            {
                size = int.MaxValue;
            }
            JsonArray page = new JsonArray();
            bool hasNext = false;
            string last = cursor;
            foreach (JsonNode item in items)
            {
                int id = (int)item["id"];
                if (id <= after)
                {
                    continue;
                }
                if (page.Count == size)
                {
                    hasNext = true;
                    break;
                }
                JsonObject entry = new JsonObject();
                entry["id"] = id;
                entry["name"] = (string)item["name"];
                entry["thumbnailUrl"] = root + (string)item["thumbnail"];
                entry["contentUrl"] = root + (string)item["model"];
                entry["forSale"] = (bool)item["forSale"];
                entry["isNew"] = (bool)item["isNew"];
                entry["gift"] = (int)item["gift"];
                page.Add(entry);
                last = id.ToString();
            }
            JsonObject answer = new JsonObject();
            answer["page"] = page;
            answer["endCursor"] = last;
            answer["hasNext"] = hasNext;
            body = Encoding.UTF8.GetBytes(answer.ToJsonString());
            response.ContentType = "application/json";
        }
        else
        {
            foreach (JsonNode item in items)
            {
                if (path == "/" + (string)item["thumbnail"] || path == "/" + (string)item["model"])
                {
                    body = File.ReadAllBytes(Path.Combine(folder, path.Substring(1)));
                }
            }
        }
        if (body == null)
        {
            response.StatusCode = 404;
            body = Encoding.UTF8.GetBytes("not found");
        }
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
        response.Close();
    }
}
