using System.Runtime.InteropServices;

// Classe native CImage3D (16 octets) : volume rangé en plans. À 0 la largeur (pas d'une ligne),
// à 4 l'adresse de la table des plans, à 8 la profondeur. Un plan est un enregistrement de
// 12 octets : largeur, hauteur, adresse de ses voxels.
[StructLayout(LayoutKind.Sequential, Size = 16)]
public struct CImage3D
{
    public int largeur;
    public int plans;
    public int profondeur;
}

internal static unsafe partial class Module1
{
    // CImage3D::CImage3D(largeur, hauteur, profondeur)
    public static CImage3D* construire(CImage3D* volume, int largeur, int hauteur, int profondeur)
    {
        volume->largeur = largeur;
        volume->profondeur = profondeur;
        volume->plans = (int)malloc((uint)(12 * profondeur));
        for (int z = 0; z < profondeur; z++)
        {
            int* plan = (int*)(volume->plans + 12 * z);
            plan[0] = largeur;
            plan[1] = hauteur;
            plan[2] = (int)malloc((uint)(largeur * hauteur));
        }
        return volume;
    }

    // CImage3D::~CImage3D
    public static void detruire(CImage3D* volume)
    {
        for (int z = 0; z < volume->profondeur; z++)
        {
            free((void*)*(int*)(volume->plans + 12 * z + 8));
        }
        free((void*)volume->plans);
        volume->plans = 0;
        volume->profondeur = 0;
    }

    // CImage3D::Plan::largeur
    public static int largeurPlan(int plan)
    {
        return *(int*)plan;
    }

    // CImage3D::Plan::hauteur
    public static int hauteurPlan(int plan)
    {
        return *(int*)(plan + 4);
    }

    // CImage3D::Plan::donnees
    public static byte* donneesPlan(int plan)
    {
        return (byte*)*(int*)(plan + 8);
    }
}
