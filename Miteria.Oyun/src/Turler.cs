/*
 * Declares plain enums for the connection states, the screens, keyboard actions and the commands a
 * shortcut slot can hold.
 */
namespace Miteria.Oyun
{
    public enum BaglantiDurumu { Yok, Baglaniyor, Bagli, Koptu }

    public enum Ekran { Giris, Baglaniyor, Oyunda, Koptu }

    /// Klavye eylemleri.
    public enum Eylem
    {
        Saldiri, EnYakinHedef, KapiAtla,
        Yetenek1, Yetenek2, Yetenek3, Yetenek4, Yetenek5,
        MuhimmatDegistir, RoketAt, MayinBirak, RoketDegistir,
        Hangar, Gorevler, Klan, Siralama, Magaza, Arkadaslar, Harita,
    }

    /// Bir kisayol kutusunun tasidigi komut.
    public enum KisayolEylemi
    {
        /// <summary>
        /// Bos is first, so a zero-initialized shortcut slot holds no command.
        /// </summary>
        Bos, Itki, Kalkan, Onarim, Salvo, Emp, Roket, Mayin, LazerDegistir, EnYakin,
    }
}
