// The start: builds the scene, then runs the commands read from standard input until its end.
Scene.Build();
string line;
while ((line = System.Console.ReadLine()) != null)
    Commands.Run(line);
