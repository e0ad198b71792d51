/*
 * Modal dialog that asks for the three dimensions of a raw volume. Each value is between 1 and
 * 4096 and starts at 64. OK and Annuler close it with their DialogResult. Callers then read
 * Hauteur, Largeur and Profondeur, which convert the current box values to int.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DImagerie
{
	/// <summary>
	/// Dimensions d'un volume brut (.raw) : hauteur, largeur, profondeur.
	/// </summary>
	public class Form2 : System.Windows.Forms.Form
	{
		private NumericUpDown hauteur;
		private NumericUpDown largeur;
		private NumericUpDown profondeur;

		public int Hauteur { get { return (int)hauteur.Value; } }
		public int Largeur { get { return (int)largeur.Value; } }
		public int Profondeur { get { return (int)profondeur.Value; } }

		public Form2()
		{
			Text="Dimensions du volume";
			ClientSize=new Size(240,145);
			StartPosition=FormStartPosition.CenterScreen;
			hauteur=Dimension("Hauteur",10);
			largeur=Dimension("Largeur",40);
			profondeur=Dimension("Profondeur",70);
			Button ok=new Button();
			ok.Text="OK";
			ok.Location=new Point(70,110);
			ok.DialogResult=DialogResult.OK;
			Button annuler=new Button();
			annuler.Text="Annuler";
			annuler.Location=new Point(155,110);
			annuler.DialogResult=DialogResult.Cancel;
			Controls.Add(ok);
			Controls.Add(annuler);
			AcceptButton=ok;
			CancelButton=annuler;
		}

		/// <summary>
		/// The label sits 2 pixels lower than its box so their text lines up. Both go straight into
		/// the form, and the box is returned for the property to read.
		/// </summary>
		private NumericUpDown Dimension(string nom, int y)
		{
			Label etiquette=new Label();
			etiquette.Text=nom;
			etiquette.Location=new Point(10,y+2);
			NumericUpDown valeur=new NumericUpDown();
			valeur.Location=new Point(110,y);
			valeur.Minimum=1;
			valeur.Maximum=4096;
			valeur.Value=64;
			Controls.Add(etiquette);
			Controls.Add(valeur);
			return valeur;
		}
	}
}
