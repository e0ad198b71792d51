using System;
using System.Windows.Forms;
using static Module1;

// Classe native CFreeFlyCamera : caméra libre. Tant que la souris est sur la vue, ses mouvements
// tournent le regard (MOUVEMENT degrés par pixel) ; les touches Z, S, Q, D avancent, reculent et
// se décalent de VITESSE, la molette avance ou recule d'un pas par cran.
public unsafe struct CFreeFlyCamera
{
    public const double MOUVEMENT = 0.3, VITESSE = 0.05;

    public fixed float LightPosition[4];
    public double positionX, positionY, positionZ;
    public double theta, phi;
    public bool enfonce, mouvement, premier;
    public int sourisX, sourisY;

    // CFreeFlyCamera::CFreeFlyCamera : l'oeil sur l'axe z, regardant l'origine.
    public static CFreeFlyCamera* Creer()
    {
        CFreeFlyCamera* camera = (CFreeFlyCamera*)@new((uint)sizeof(CFreeFlyCamera));
        camera->LightPosition[2] = 3.0f;
        camera->LightPosition[3] = 1.0f;
        camera->positionZ = 4.0;
        camera->theta = 180.0;
        return camera;
    }

    // Direction du regard (theta autour de y, phi vers le haut).
    public void Regard(out double x, out double y, out double z)
    {
        double t = theta * Math.PI / 180, p = phi * Math.PI / 180;
        x = Math.Cos(p) * Math.Sin(t);
        y = Math.Sin(p);
        z = Math.Cos(p) * Math.Cos(t);
    }

    public void setCameraDown(bool enfonce, MouseEventArgs e)
    {
        this.enfonce = enfonce;
    }

    public void setCameraMotion(bool mouvement)
    {
        this.mouvement = mouvement;
        premier = true;
    }

    public void cameraMouseMove(MouseEventArgs e)
    {
        if (mouvement && !premier)
        {
            theta -= (e.X - sourisX) * MOUVEMENT;
            phi = Math.Max(-89, Math.Min(89, phi - (e.Y - sourisY) * MOUVEMENT));
        }
        premier = false;
        sourisX = e.X;
        sourisY = e.Y;
    }

    public void MouseWheel(MouseEventArgs e)
    {
        Avancer(e.Delta / 120 * VITESSE, 0);
    }

    private void Avancer(double devant, double droite)
    {
        double x, y, z;
        Regard(out x, out y, out z);
        positionX += x * devant - z * droite;
        positionY += y * devant;
        positionZ += z * devant + x * droite;
    }

    public void cameraOnKeyboard()
    {
        if (GetAsyncKeyState(Keys.Z) != 0) Avancer(VITESSE, 0);
        if (GetAsyncKeyState(Keys.S) != 0) Avancer(-VITESSE, 0);
        if (GetAsyncKeyState(Keys.Q) != 0) Avancer(0, -VITESSE);
        if (GetAsyncKeyState(Keys.D) != 0) Avancer(0, VITESSE);
    }

    public void applyProjection()
    {
        double x, y, z;
        Regard(out x, out y, out z);
        gluLookAt(positionX, positionY, positionZ, positionX + x, positionY + y, positionZ + z, 0, 1, 0);
    }
}
