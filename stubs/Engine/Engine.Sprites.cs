// Part of the plain stand-in for the engine that Dungeons was written against: headless, driven by typed commands.
using System;
using System.Globalization;
using Microsoft.Xna.Framework.Input;

using Engine.Audio.API;
using Engine.Gui;
using Engine.Gui.API;
using Engine.Input;
using Engine.Instrumentation;
using Engine.Platform;
using Engine.Profiling;

namespace Engine.Sprites
{
    /// <summary>
    /// The console host: reads commands from standard input, one a line, turns them into input
    /// actions and frames (1/30 s), and prints the events and the open layers after each command.
    /// </summary>
    internal static class CConsoleHost
    {
        private const string Help = "commands: press NAME, focus NAME, spin NAME +1|-1, accept, cancel, x, y, key KEY [S], "
            + "pad BUTTON [S], stick left|right X Y S, mouse DX DY, click, scroll N, wait S, quit";

        internal static void Run()
        {
            PrintScreen();
            string line;
            while ((line = Console.In.ReadLine()) != null && line.Trim() != "quit")
            {
                if (line.Trim().Length == 0)
                    continue;
                Console.Out.WriteLine("> " + line.Trim());
                try
                {
                    Execute(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
                }
                catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is InvalidCastException)
                {
                    Console.Out.WriteLine(Help);
                }
                PrintScreen();
            }
        }

        /// <summary>Prints the events, then the open layers bottom to top.</summary>
        internal static void PrintScreen()
        {
            CEventLog.Flush();
            foreach (CLayer layer in LayerManager.Open)
                layer.Print(Console.Out);
        }

        private static void Execute(string[] words)
        {
            string arg = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "press":
                    WithMenu(arg, (menu, button) => { menu.SetFocus(button); menu.Press(button); });
                    Frames(1);
                    break;
                case "focus":
                    WithMenu(arg, (menu, button) => menu.SetFocus(button));
                    Frames(1);
                    break;
                case "spin":
                    int step = int.Parse(words[2], CultureInfo.InvariantCulture);
                    WithMenu(arg, (menu, button) => { CSpinner spinner = (CSpinner)button; menu.SetFocus(spinner); menu.Spin(spinner, step); });
                    Frames(1);
                    break;
                case "accept": Pad(Buttons.A, 0); break;
                case "cancel": Pad(Buttons.B, 0); break;
                case "x": Pad(Buttons.X, 0); break;
                case "y": Pad(Buttons.Y, 0); break;
                case "pad": Pad(Enum.Parse<Buttons>(arg, true), Seconds(words, 2)); break;
                case "key": Key(Enum.Parse<Keys>(arg, true), Seconds(words, 2)); break;
                case "stick": Stick(arg == "left", Number(words[2]), Number(words[3]), Seconds(words, 4)); break;
                case "mouse": Mouse(TAction.EDescriptor.MouseMove, new TVector2(Number(words[1]), Number(words[2])), 0); break;
                case "click": Mouse(TAction.EDescriptor.MousePress, new TVector2(), 0); break;
                case "scroll": Mouse(TAction.EDescriptor.MouseScroll, new TVector2(), int.Parse(arg, CultureInfo.InvariantCulture)); break;
                case "wait": Frames(Seconds(words, 1)); break;
                default: throw new FormatException();
            }
        }

        private static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        /// <summary>Frames of the optional SECONDS argument at that index (at least one).</summary>
        private static int Seconds(string[] words, int index)
        {
            return words.Length > index ? Math.Max(1, (int)Math.Round(Number(words[index]) * CFrameClock.FramesPerSecond)) : 1;
        }

        /// <summary>Button NAME, shown, of the top-most open layer that takes input (a menu), as the pad reaches it.</summary>
        private static void WithMenu(string name, Action<CMenu, CButton> action)
        {
            CMenu menu = LayerManager.TopInputLayer as CMenu;
            if (!(menu?.GetWindow(name) is CButton button && button.Visible))
                Console.Out.WriteLine("the top menu has no button " + name);
            else
                action(menu, button);
        }

        /// <summary>One frame: purchase news, every open layer, the sounds.</summary>
        internal static void Frame()
        {
            CMarketplace.Update();
            LayerManager.Update(CFrameClock.FrameTime);
            SoundPlayer.Update(CFrameClock.FrameTime);
            MusicPlayer.Update(CFrameClock.FrameTime);
            CFrameClock.FrameCount++;
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
                Frame();
        }

        /// <summary>Hands an input to the top-most open layer that captures input.</summary>
        private static void Send(CLayer layer, TAction input)
        {
            layer?.Dispatch(input);
        }

        private static void Pad(Buttons button, int frames)
        {
            CLayer layer = LayerManager.TopInputLayer;
            Send(layer, new TAction(TAction.EDescriptor.Gamepad, button, null));
            Send(layer, new TAction(TAction.EDescriptor.GamepadTrigger, button, null));
            Frames(Math.Max(frames, 1));
        }

        private static void Key(Keys key, int frames)
        {
            Send(LayerManager.TopInputLayer, new TAction(TAction.EDescriptor.KeyA, key, null));
            for (int i = 0; i < frames; i++)
            {
                Frame();
                Send(LayerManager.TopInputLayer, new TAction(TAction.EDescriptor.KeyH, key, null));
            }
            Send(LayerManager.TopInputLayer, new TAction(TAction.EDescriptor.KeyI, key, null));
        }

        private static void Stick(bool left, float x, float y, int frames)
        {
            TAction input = new TAction(left ? TAction.EDescriptor.GamepadAnalogLeft : TAction.EDescriptor.GamepadAnalogRight, null);
            for (int i = 0; i < frames; i++)
            {
                Frame();
                input.Analog = new TVector2(x, y);
                Send(LayerManager.TopInputLayer, input);
            }
            input.Analog = new TVector2();
            Send(LayerManager.TopInputLayer, input);
        }

        private static void Mouse(TAction.EDescriptor descriptor, TVector2 move, int scroll)
        {
            TAction input = new TAction(descriptor, TAction.EMouseButton.Left, null) { MouseMove = move, MouseScroll = scroll, IsMouse = true };
            Send(LayerManager.TopInputLayer, input);
            Frame();
        }
    }
}
