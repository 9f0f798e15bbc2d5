// The start: builds the game's scene on the stand-in and plays it from typed commands.
using System;
using StandIn;

GameScene.Register();
Host.Load("Game");
Console.WriteLine("commands: tap LABEL, type LABEL TEXT, point LABEL, leave LABEL, wait SECONDS, show, quit");
Host.Run(Console.In);
