/*
 * Lists every kind of interface icon as a plain enum; Yok comes first, so it is the default value
 * 0.
 */
namespace Miteria.Oyun
{
    /// Arayuz simgelerinin turleri.
    public enum SimgeTuru
    {
        Yok, LazerTopu, Kalkan, Itici, Onarim, Hedefleme, MadenIsini, Eslikci,
        LazerMuhimmati, Roket, Mayin, Anahtar, Kristal, Kredi, Gemi, Donanim,
        Muhimmat, Yildiz8, Hediye, Filo, Cekic, Girdap, Degistir, Kilit, Tik,
        OkYukari, OkAsagi, Hasar, Hiz, Menzil, Govde, Sure, Sezon, Damla,
        Carpi, Arti, Baglanti, Maden, Depo,
    }
}
