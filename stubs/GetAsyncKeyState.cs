using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// Stand-in : remplace l'appel Windows GetAsyncKeyState par l'état du clavier que donne
// XQueryKeymap (Xlib) ; une touche enfoncée rend 0x8000.
internal static unsafe partial class Module1
{
    [DllImport("libX11.so.6")] private static extern int XQueryKeymap(IntPtr display, byte* touches);
    [DllImport("libX11.so.6")] private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);

    // Code de touche virtuelle Windows vers keysym X : Entrée, Page préc./suiv., Début,
    // flèches, lettres.
    private static int Keysym(Keys touche)
    {
        switch (touche)
        {
            case Keys.Enter: return 0xff0d;
            case Keys.PageUp: return 0xff55;
            case Keys.PageDown: return 0xff56;
            case Keys.Home: return 0xff50;
            case Keys.Left: return 0xff51;
            case Keys.Up: return 0xff52;
            case Keys.Right: return 0xff53;
            case Keys.Down: return 0xff54;
        }
        return touche >= Keys.A && touche <= Keys.Z ? (int)touche + 0x20 : (int)touche;
    }

    public static short GetAsyncKeyState(Keys touche)
    {
        IntPtr display = DisplayGL();
        if (display == IntPtr.Zero)
        {
            return 0;
        }
        byte* touches = stackalloc byte[32];
        XQueryKeymap(display, touches);
        int code = XKeysymToKeycode(display, (IntPtr)Keysym(touche));
        return (short)((touches[code >> 3] & (1 << (code & 7))) != 0 ? 0x8000 : 0);
    }
}
