using System.Windows.Forms;
using static Module1;

// Classe native CTrackBallCamera : caméra qui tourne autour de la scène. Un glissé de la souris
// bouton enfoncé tourne la scène (angles en degrés, MOUVEMENT par pixel), la molette approche
// ou éloigne (PAS_MOLETTE par cran), la touche Début remet la vue de départ.
public unsafe struct CTrackBallCamera
{
    public const double MOUVEMENT = 0.5, PAS_MOLETTE = 0.25, DISTANCE = 4.0, DISTANCE_MIN = 0.5;

    public fixed float LightPosition[4];
    public double angleX, angleY, distance;
    public bool enfonce;
    public int sourisX, sourisY;

    // CTrackBallCamera::CTrackBallCamera
    public static CTrackBallCamera* Creer()
    {
        CTrackBallCamera* camera = (CTrackBallCamera*)@new((uint)sizeof(CTrackBallCamera));
        camera->LightPosition[2] = 1.0f;
        camera->distance = DISTANCE;
        return camera;
    }

    public void setCameraDown(bool enfonce, MouseEventArgs e)
    {
        this.enfonce = enfonce;
        sourisX = e.X;
        sourisY = e.Y;
    }

    public void cameraMouseMove(MouseEventArgs e)
    {
        if (enfonce)
        {
            angleY += (e.X - sourisX) * MOUVEMENT;
            angleX += (e.Y - sourisY) * MOUVEMENT;
            sourisX = e.X;
            sourisY = e.Y;
        }
    }

    public void MouseWheel(MouseEventArgs e)
    {
        distance -= e.Delta / 120 * PAS_MOLETTE;
        if (distance < DISTANCE_MIN)
        {
            distance = DISTANCE_MIN;
        }
    }

    public void cameraOnKeyboard()
    {
        if (GetAsyncKeyState(Keys.Home) != 0)
        {
            angleX = 0;
            angleY = 0;
            distance = DISTANCE;
        }
    }

    public void applyProjection()
    {
        glTranslated(0, 0, -distance);
        glRotated(angleX, 1, 0, 0);
        glRotated(angleY, 0, 1, 0);
    }
}
