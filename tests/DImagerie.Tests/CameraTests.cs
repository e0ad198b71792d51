/*
 * Drives COpenGL's mouse and keyboard handlers directly and reads the camera structures through
 * their fields to check the trackball and free-fly cameras. Key handlers run while xdotool holds
 * the same key down, so the key is both in the event and pressed on the X display. Drag, wheel,
 * key, enter and leave events are replayed in the order the assertions need.
 */
using System.Diagnostics;
using System.Windows.Forms;
using DImagerie;
using Xunit;

public unsafe class CameraTests
{
    // Vue 3D telle que Form1 la crée, sur une fenêtre à elle.
    internal static COpenGL Vue(Form fenetre, CImageTroisD volume)
    {
        fenetre.Show();
        // The folder is passed with a trailing separator.
        return new COpenGL(fenetre, 200, 200, 0, 0, volume, Volumes.Dossier() + System.IO.Path.DirectorySeparatorChar);
    }

    // Une touche tenue (GetAsyncKeyState lit l'état du clavier X) pendant l'action.
    internal static void Tenir(string touche, System.Action action)
    {
        // WaitForExit makes the key press land before the action runs. The finally block releases
        // the key even when an assertion fails, so no key stays held for later tests.
        Process.Start("xdotool", "keydown " + touche).WaitForExit();
        try { action(); }
        finally { Process.Start("xdotool", "keyup " + touche).WaitForExit(); }
    }

    /// <summary>
    /// Left button, zero clicks; delta is only used for wheel events.
    /// </summary>
    static MouseEventArgs Souris(int x, int y, int delta = 0) { return new MouseEventArgs(MouseButtons.Left, 0, x, y, delta); }

    [Fact]
    public void LeGlisseTourneEtLaMoletteApproche()
    {
        using (Form fenetre = new Form())
        {
            COpenGL vue = Vue(fenetre, Volumes.Ouvrir(4, 4, 4, (x, y, z) => 0));
            CTrackBallCamera* camera = (CTrackBallCamera*)Volumes.Champ(vue, "camera");
            // A move with no button down leaves the angles at 0.
            vue.COpenGL_MouseMove(vue, Souris(50, 50));
            Assert.Equal(0, camera->angleY);
            vue.COpenGL_MouseDown(vue, Souris(10, 10));
            // Dragging from (10,10) to (30,14) gives dx = 20 and dy = 4, which become angleY and
            // angleX in units of MOUVEMENT.
            vue.COpenGL_MouseMove(vue, Souris(30, 14));
            vue.COpenGL_MouseUp(vue, Souris(30, 14));
            // After MouseUp, a further move changes nothing.
            vue.COpenGL_MouseMove(vue, Souris(90, 90));
            Assert.Equal(20 * CTrackBallCamera.MOUVEMENT, camera->angleY);
            Assert.Equal(4 * CTrackBallCamera.MOUVEMENT, camera->angleX);
            // A delta of 240 is two notches of 120, so the distance drops by 2 * PAS_MOLETTE.
            vue.COpenGL_MouseWheel(vue, Souris(0, 0, 2 * 120));
            Assert.Equal(CTrackBallCamera.DISTANCE - 2 * CTrackBallCamera.PAS_MOLETTE, camera->distance);
            // Forty more notches would pass the minimum, and the distance stops at DISTANCE_MIN.
            for (int i = 0; i < 40; i++) vue.COpenGL_MouseWheel(vue, Souris(0, 0, 120));
            Assert.Equal(CTrackBallCamera.DISTANCE_MIN, camera->distance);
        }
    }

    [Fact]
    public void LaCameraLibreAvanceAvecZEtTourneSansClic()
    {
        using (Form fenetre = new Form())
        {
            COpenGL vue = Vue(fenetre, Volumes.Ouvrir(4, 4, 4, (x, y, z) => 0));
            // Choice 1 selects the free-fly camera, read from the cameraFree field.
            vue.setChoixCamera(1);
            CFreeFlyCamera* camera = (CFreeFlyCamera*)Volumes.Champ(vue, "cameraFree");
            // Regard vers -z au départ : Z approche l'origine.
            Tenir("z", () => vue.COpenGL_OnKeyboard(vue, new KeyEventArgs(Keys.Z)));
            // Z starts at 4, and one press moves it VITESSE toward the origin; positions are
            // compared to 6 decimals.
            Assert.Equal(4 - CFreeFlyCamera.VITESSE, camera->positionZ, 6);
            Tenir("d", () => vue.COpenGL_OnKeyboard(vue, new KeyEventArgs(Keys.D)));
            Assert.Equal(CFreeFlyCamera.VITESSE, camera->positionX, 6);
            // Le premier mouvement après l'entrée ne fait que noter la souris.
            vue.COpenGL_MouseEnter(vue, System.EventArgs.Empty);
            vue.COpenGL_MouseMove(vue, Souris(100, 100));
            vue.COpenGL_MouseMove(vue, Souris(110, 100));
            // Theta starts at 180, and a 10-pixel move to the right lowers it by 10 * MOUVEMENT.
            Assert.Equal(180 - 10 * CFreeFlyCamera.MOUVEMENT, camera->theta, 6);
            vue.COpenGL_MouseLeave(vue, System.EventArgs.Empty);
            vue.COpenGL_MouseMove(vue, Souris(150, 100));
            // After MouseLeave, moves no longer turn the camera.
            Assert.Equal(180 - 10 * CFreeFlyCamera.MOUVEMENT, camera->theta, 6);
        }
    }
}
