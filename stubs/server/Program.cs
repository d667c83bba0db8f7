// Stand-in for the app's PHP API server (api.php?a=ACTION), not the real one: a small working
// server on 127.0.0.1 at the port given as first argument or by SERVER_PORT (default 8765).
// State lives in memory while it runs; the seed data is the table in ApiServer's constructor.
ApiServer.Start(int.Parse(args.FirstOrDefault() ?? Environment.GetEnvironmentVariable("SERVER_PORT") ?? "8765")).WaitForShutdown();
