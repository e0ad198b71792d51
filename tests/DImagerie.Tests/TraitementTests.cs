using System;
using System.IO;
using DImagerie;
using Xunit;

public unsafe class TraitementTests
{
    static int Indice(CImageTroisD v, int x, int y, int z) { return (z * v.hauteur + y) * v.largeur + x; }

    [Fact]
    public void LaFftCentreLeSpectreEtMontreLesFrequencesDuVolume()
    {
        // 4 périodes selon x, 7 selon y sur 16 voxels.
        CImageTroisD volume = Volumes.Ouvrir(16, 16, 16, (x, y, z) =>
            (byte)(128 + 60 * Math.Cos(2 * Math.PI * 4 * x / 16) + 30 * Math.Cos(2 * Math.PI * 7 * y / 16)));
        volume.FastFourierTransform();
        Assert.Equal(255, volume.imageFFT[Indice(volume, 8 + 4, 8, 8)]);
        Assert.Equal(255, volume.imageFFT[Indice(volume, 8 - 4, 8, 8)]);
        Assert.Equal(255, volume.imageFFT[Indice(volume, 8, 8 + 7, 8)]);
        Assert.Equal(0, volume.imageFFT[Indice(volume, 8 + 2, 8 + 3, 8 + 1)]);
    }

    [Fact]
    public void LAutocorrelationCulmineAuCentreEtALaPeriode()
    {
        CImageTroisD volume = Volumes.Ouvrir(16, 16, 16, (x, y, z) => (byte)(x % 4 == 0 ? 200 : 20));
        volume.Autocorrelation();
        byte* a = volume.imageAutocorrelation;
        Assert.Equal(255, a[Indice(volume, 8, 8, 8)]);
        Assert.True(a[Indice(volume, 12, 8, 8)] > a[Indice(volume, 10, 8, 8)]);
        Assert.True(a[Indice(volume, 4, 8, 8)] > a[Indice(volume, 6, 8, 8)]);
    }

    [Fact]
    public void LaSyntheseRendLImageDeSonSpectre()
    {
        Random hasard = new Random(3);
        byte[] voxels = new byte[8 * 8 * 8];
        hasard.NextBytes(voxels);
        voxels[5] = 0;
        voxels[9] = 255;
        CImageTroisD volume = Volumes.Ouvrir(8, 8, 8, (x, y, z) => voxels[(z * 8 + y) * 8 + x]);
        using (Form1 fenetre = new Form1())
        {
            Volumes.Fixer(fenetre, "images3D", volume);
            Module1.nonPhase = 0;
            Volumes.Appeler(fenetre, "syntheseFourierTransform2");
        }
        for (int i = 0; i < voxels.Length; i++)
        {
            Assert.InRange(volume.imageOriginal[i], voxels[i] - 1, voxels[i] + 1);
        }
    }

    [Fact]
    public void HoughTrouveLePlanClair()
    {
        CImageTroisD volume = Volumes.Ouvrir(16, 16, 16, (x, y, z) => (byte)(x == 5 ? 255 : 10));
        StringWriter sortie = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(sortie);
        try
        {
            volume.CalculeHough();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Equal("theta=0 phi=90 distance=5 votes=256", sortie.ToString().Split('\n')[1].Trim());
    }

    [Fact]
    public void LIntensiteMultiplieLesNiveauxSansDepasser254()
    {
        CImageTroisD volume = Volumes.Ouvrir(2, 1, 1, (x, y, z) => (byte)(x == 0 ? 100 : 200));
        volume.MoveIntensity(1.5f);
        Assert.Equal(150, volume.getVoxelImage(0, 0, 0));
        Assert.Equal(254, volume.getVoxelImage(1, 0, 0));
    }
}
