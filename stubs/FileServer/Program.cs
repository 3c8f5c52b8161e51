// Stand-in for the shop's file server, which is not part of this project. It speaks as
// LibaryPage.ZipDownload does: on one connection the client sends two bytes, the user id and the
// product id; on the next connection the server sends FOLDER/<product id>.zip and closes.
// Start: dotnet run --project stubs/FileServer -- FOLDER
using System.Net;
using System.Net.Sockets;

string folder = args[0];
TcpListener listener = new TcpListener(IPAddress.IPv6Any, 3037);
listener.Server.DualMode = true;
listener.Start();
Console.WriteLine("Serving " + Path.GetFullPath(folder) + " on port 3037");

while (true)
{
    try
    {
        byte[] request = new byte[2];
        using (TcpClient client = listener.AcceptTcpClient())
        {
            client.GetStream().ReadExactly(request);
        }

        using (TcpClient client = listener.AcceptTcpClient())
        {
            string file = Path.Combine(folder, request[1] + ".zip");
            Console.WriteLine("User " + request[0] + ": " + file);
            client.GetStream().Write(File.ReadAllBytes(file));
        }
    }
    catch (Exception e)
    {
        Console.Error.WriteLine(e.Message);
    }
}
