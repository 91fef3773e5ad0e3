// The host: does the engine's part. It builds the scene, runs the loop in real time for the
// seconds given, sends the application pause (the game saves there) and ends.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 30;
        Scene.Build();
        Engine.StartScene();
        for (float t = 0; t < seconds && !Engine.QuitRequested; t += 5)
        {
            Engine.Run(Math.Min(5, seconds - t), 30, true);
            Debug.Log(string.Format("{0,4:0}s  state {1}  RP {2}  money {3}  RP/s {4}", t + Math.Min(5, seconds - t), GameController.Instance.gameState,
                MoneyController.Instance.researchPoints.ToGoodString(), MoneyController.Instance.money.ToGoodString(), MoneyController.Instance.rpps.ToGoodString()));
        }
        Engine.SendApplicationPause(true);
        Debug.Log("Saved to " + SaveController.Instance.FilePath);
        return Engine.Exceptions.Count == 0 ? 0 : 1;
    }
}
