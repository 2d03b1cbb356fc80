// The start: does the engine's part over the stand-ins and prints what the project's classes do.
using UnityEngine;

Engine.Reset();
Engine.Frame();
System.Console.WriteLine("Example finished.");
