using System.Runtime.InteropServices;

// Module natif : FFTW (libfftw3 de Debian). Les tableaux de complexes viennent du tas sous 2 Go.
internal static unsafe partial class Module1
{
    private const string FFTW = "libfftw3.so.3";

    // Sens de la transformée et option de planification (fftw3.h).
    public const int FFTW_FORWARD = -1, FFTW_BACKWARD = 1;
    public const uint FFTW_ESTIMATE = 1U << 6;

    // Phase de l'image mémorisée par la synthèse de Fourier, et son nombre d'éléments (0 tant
    // qu'elle n'est pas prise).
    public static double* tempPhase;
    public static int nonPhase;

    public static void* fftw_malloc(uint taille)
    {
        return malloc(taille);
    }

    public static void fftw_free(void* memoire)
    {
        free(memoire);
    }

    // Les appelants donnent les tailles dans l'ordre (largeur, hauteur, profondeur) ; libfftw3 les
    // prend de l'axe le plus lent au plus rapide, et les volumes rangent x le plus vite.
    public static fftw_plan_s* fftw_plan_dft_3d(int largeur, int hauteur, int profondeur, FftwComplex* entree, FftwComplex* sortie, int signe, uint options)
    {
        return planDft3d(profondeur, hauteur, largeur, entree, sortie, signe, options);
    }

    [DllImport(FFTW, EntryPoint = "fftw_plan_dft_3d")]
    private static extern fftw_plan_s* planDft3d(int n0, int n1, int n2, FftwComplex* entree, FftwComplex* sortie, int signe, uint options);

    [DllImport(FFTW)]
    public static extern void fftw_execute(fftw_plan_s* plan);

    [DllImport(FFTW)]
    public static extern void fftw_destroy_plan(fftw_plan_s* plan);
}
