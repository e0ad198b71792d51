using System.Runtime.InteropServices;

// Structures natives simples lues par le code géré, avec les tailles que fixent leurs appelants.

// Voxel de la liste de travail de la croissance de région.
[StructLayout(LayoutKind.Sequential)]
public struct Coord3D
{
    public int x, y, z;
}

// Couple d'angles (theta, phi) d'une direction de la rose (8 octets).
[StructLayout(LayoutKind.Sequential)]
public struct Val2
{
    public int theta, phi;
}

// Complexe FFTW : partie réelle puis imaginaire (16 octets).
[StructLayout(LayoutKind.Sequential)]
public struct FftwComplex
{
    public double re, im;
}

// Plan FFTW, opaque.
public struct fftw_plan_s
{
}

// FILE de la bibliothèque C, opaque.
public struct _iobuf
{
}

// Paramètres d'une image Atys : 48 octets lus champ par champ par LectureParamImgAtys.
// 32 : hauteur, 34 : largeur (échantillons bruts d'une ligne), 36 : nombre de coupes.
[StructLayout(LayoutKind.Explicit, Size = 48)]
public struct ParamImgAtys
{
    [FieldOffset(32)] public short hauteur;
    [FieldOffset(34)] public short largeur;
    [FieldOffset(36)] public short nbCoupes;
}

// Entête patient d'une image Atys (512 octets), texte zéro-terminé à l'octet 447.
[StructLayout(LayoutKind.Explicit, Size = 512)]
public struct EnteteAtys
{
    [FieldOffset(447)] public sbyte texte;
}

// Case de la liste des k plus proches voisins : texte zéro-terminé puis distance à l'octet 76.
[StructLayout(LayoutKind.Explicit, Size = 80)]
public struct fichCarac
{
    [FieldOffset(0)] public sbyte nom;
    [FieldOffset(76)] public float distance;
}

// Résultat d'un classement des k plus proches voisins, opaque.
public struct resultat
{
}
