/*
 * Checks the processing on volumes whose sizes differ along each axis, so a swapped axis shows up.
 * The FFT and the autocorrelation are read back as centred byte images, Fourier synthesis through
 * the window must return each voxel within 1, Hough's best plane is read from console output, and
 * intensity scaling is clamped.
 */
using System;
using System.IO;
using DImagerie;
using Xunit;

public unsafe class TraitementTests
{
    /// <summary>
    /// Flat index with x fastest; for 32 × 16 × 8, (24, 8, 4) is (4·16 + 8)·32 + 24 = 2328.
    /// </summary>
    static int Indice(CImageTroisD v, int x, int y, int z) { return (z * v.hauteur + y) * v.largeur + x; }

    [Fact]
    public void LaFftCentreLeSpectreEtMontreLesFrequencesDuVolume()
    {
        // Volume non cubique : 8 périodes selon x sur 32 voxels, 5 selon y sur 16.
        CImageTroisD volume = Volumes.Ouvrir(32, 16, 8, (x, y, z) =>
            (byte)(128 + 60 * Math.Cos(2 * Math.PI * 8 * x / 32) + 30 * Math.Cos(2 * Math.PI * 5 * y / 16)));
        volume.FastFourierTransform();
        // The zero frequency sits at half of each size, (16, 8, 4); the peaks at ±8 along x and +5
        // along y reach 255, while (18, 11, 5) matches no frequency of the volume.
        Assert.Equal(255, volume.imageFFT[Indice(volume, 16 + 8, 8, 4)]);
        Assert.Equal(255, volume.imageFFT[Indice(volume, 16 - 8, 8, 4)]);
        Assert.Equal(255, volume.imageFFT[Indice(volume, 16, 8 + 5, 4)]);
        Assert.Equal(0, volume.imageFFT[Indice(volume, 16 + 2, 8 + 3, 4 + 1)]);
    }

    [Fact]
    public void LAutocorrelationCulmineAuCentreEtSuitLaFormeDuPave()
    {
        // Volume non cubique, un pavé clair de 8 × 4 × 2 : le pic au centre, plus large selon x.
        CImageTroisD volume = Volumes.Ouvrir(32, 16, 8, (x, y, z) => (byte)(x >= 4 && x < 12 && y >= 2 && y < 6 && z >= 1 && z < 3 ? 200 : 0));
        volume.Autocorrelation();
        byte* a = volume.imageAutocorrelation;
        Assert.Equal(255, a[Indice(volume, 16, 8, 4)]);
        // A shift of 5 along x still overlaps 3 of the block's 8 columns, while 5 along y exceeds
        // its 4 rows, so x must stay higher on both sides.
        Assert.True(a[Indice(volume, 16 + 5, 8, 4)] > a[Indice(volume, 16, 8 + 5, 4)]);
        Assert.True(a[Indice(volume, 16 - 5, 8, 4)] > a[Indice(volume, 16, 8 - 5, 4)]);
    }

    [Fact]
    public void LaSyntheseRendLImageDeSonSpectre()
    {
        Random hasard = new Random(3);
        byte[] voxels = new byte[8 * 8 * 8];
        hasard.NextBytes(voxels);
        // One forced 0 and one forced 255 put the full byte range in the small volume.
        voxels[5] = 0;
        voxels[9] = 255;
        CImageTroisD volume = Volumes.Ouvrir(8, 8, 8, (x, y, z) => voxels[(z * 8 + y) * 8 + x]);
        // Puis un volume plus grand, ses extrêmes dans la dernière coupe : sa phase est prise de
        // lui, et le min et le max de tous ses éléments.
        byte[] grands = new byte[16 * 8 * 8];
        // Next's upper bound is exclusive, so the body stays within 20..229 and only the last two
        // elements reach 0 and 255.
        for (int i = 0; i < grands.Length; i++) grands[i] = (byte)hasard.Next(20, 230);
        grands[grands.Length - 2] = 0;
        grands[grands.Length - 1] = 255;
        CImageTroisD grand = Volumes.Ouvrir(16, 8, 8, (x, y, z) => grands[(z * 8 + y) * 16 + x]);
        using (Form1 fenetre = new Form1())
        {
            Volumes.Fixer(fenetre, "images3D", volume);
            Module1.nonPhase = 0;
            Volumes.Appeler(fenetre, "syntheseFourierTransform2");
            Volumes.Fixer(fenetre, "images3D", grand);
            Volumes.Appeler(fenetre, "syntheseFourierTransform2");
        }
        for (int i = 0; i < voxels.Length; i++)
        {
            Assert.InRange(volume.imageOriginal[i], voxels[i] - 1, voxels[i] + 1);
        }
        for (int i = 0; i < grands.Length; i++)
        {
            Assert.InRange(grand.imageOriginal[i], grands[i] - 1, grands[i] + 1);
        }
    }

    [Fact]
    public void HoughTrouveLePlanClair()
    {
        // Plan z = y + 4 : sa normale a y et z de signes opposés.
        CImageTroisD volume = Volumes.Ouvrir(16, 16, 16, (x, y, z) => (byte)(z == y + 4 ? 255 : 10));
        StringWriter sortie = new StringWriter();
        TextWriter console = Console.Out;
        // CalculeHough prints its result; the writer is restored in finally so that later tests
        // keep the real console.
        Console.SetOut(sortie);
        try
        {
            volume.CalculeHough();
        }
        finally
        {
            Console.SetOut(console);
        }
        // The votes are the plane's voxels: 16 values of x times 12 of y, from 0 to 11, where y +
        // 4 stays inside the 16 slices.
        Assert.Equal("theta=90 phi=135 distance=-3 votes=192", sortie.ToString().Split('\n')[1].Trim());
    }

    [Fact]
    public void LIntensiteMultiplieLesNiveauxSansDepasser254()
    {
        CImageTroisD volume = Volumes.Ouvrir(2, 1, 1, (x, y, z) => (byte)(x == 0 ? 100 : 200));
        volume.MoveIntensity(1.5f);
        Assert.Equal(150, volume.getVoxelImage(0, 0, 0));
        // 100 × 1.5 gives 150, and 200 × 1.5 gives 300, which is held at 254.
        Assert.Equal(254, volume.getVoxelImage(1, 0, 0));
    }
}
