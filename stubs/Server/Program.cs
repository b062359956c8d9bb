// Stand-in for the app's backend API and its site pages: starts the server that ServerApp builds.
Server.ServerApp.Build(args).Run();
