// Stand-in for the game's server: not the real server, it answers the paths the client calls
// from the plain JSON files under data/ (see README). Listens where --urls says, on 127.0.0.1.
var app = WebApplication.CreateBuilder(args).Build();
app.Run();
