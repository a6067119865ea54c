// The start: does the host's part for the game's first scene, "Loading", and no more.
// Unity would load that scene from its assets; here its objects are built by hand, frames are run,
// the loading text is printed each time it changes, and at the end the scene the game went to.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main()
    {
        Text txtLoding = null;
        Host.RegisterScene("Loading", () =>
        {
            LoadingManager manager = new GameObject("LoadingManager").AddComponent<LoadingManager>();
            manager.imgLoding = new GameObject("imgLoding");
            manager.txtLoding = new GameObject("txtLoding");
            txtLoding = manager.txtLoding.AddComponent<Text>();
        });
        Host.LoadScene("Loading");

        string shown = null;
        for (int frame = 0; frame < 600 && Host.CurrentScene == "Loading"; frame++)
        {
            Host.Frame(0.1f);
            // Read even on the frame the scene changes and the text's object is destroyed.
            if (!ReferenceEquals(txtLoding, null) && txtLoding.text != shown)
            {
                shown = txtLoding.text;
                Console.WriteLine(shown);
            }
        }
        Console.WriteLine("Scene: " + Host.CurrentScene);
        return Host.CurrentScene == "Loading" ? 1 : 0;
    }
}
