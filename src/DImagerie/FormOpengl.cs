using System;
using System.Drawing;
using System.Windows.Forms;

namespace DImagerie
{
	/// <summary>
	/// Fenêtre du cube : sa rose des directions dans une vue OpenGL et ses caractéristiques.
	/// </summary>
	public unsafe class FormOpengl : System.Windows.Forms.Form
	{
		private COpenGL vue;
		private CImageTroisD image;
		private Label valeurs;

		public FormOpengl(CImageTroisD image, string chemin)
		{
			this.image=image;
			Text="Rose des directions";
			ClientSize=new Size(560,300);
			vue=new COpenGL(this,300,300,0,0,image,chemin);
			vue.setRose(true);
			vue.setChoixCamera(0);
			valeurs=new Label();
			valeurs.Location=new Point(310,10);
			valeurs.Size=new Size(240,280);
			Controls.Add(valeurs);
		}

		// Couleurs des 13 directions, données à la vue ; rien tant que la rose n'est pas calculée.
		public void getColorRose(int* tab)
		{
			if(tab!=null)
			{
				vue.MakeCurrent();
				vue.getColorRose(tab);
			}
		}

		// Valeurs du cube : composantes connexes, contraste, rose et ondelettes.
		public void RefreshComposanteConnexeFeatures()
		{
			float* v=image.caracterisation->valeurs;
			string texte=string.Format("Quantité : {0}\nCompacité moyenne : {1}\nCompacité variance : {2}\nVolume moyen : {3}\nContraste : {4}\nRose moyenne : {5}\nDirection max : {6}\nCoefficient de direction : {7}\nOndelettes :",
				v[Cvecto.QUANTITE],v[Cvecto.QUANTITE+1],v[Cvecto.QUANTITE+2],v[Cvecto.QUANTITE+3],v[Cvecto.CONTRASTE],v[Cvecto.ROSE],v[Cvecto.ROSE+1],v[Cvecto.ROSE+2]);
			for(int i=0;i<image.nbEnergiesWavelet && image.energiesWavelet!=null;i++)
			{
				texte+=" "+image.energiesWavelet[i].ToString("0.#");
			}
			valeurs.Text=texte;
		}

		public void ReleaseResources()
		{
			vue.ReleaseResources();
			Close();
		}
	}
}
