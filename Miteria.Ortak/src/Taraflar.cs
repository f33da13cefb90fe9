/*
 * Maps a side byte to its display names and story texts, and tells which sides a player may pick.
 * Every text method switches on the Taraf enum. For a value with no case, Ad and KisaAd return
 * "Tarafsız", while Kimlik and Hikaye return an empty string.
 */
namespace Miteria.Ortak
{
    /// <summary>Taraf (klan) adları ve tanıtım metinleri.
    /// Tarafsız/Karanlık tarafı oyuncu tarafı sayılmaz.</summary>
    public static class Taraflar
    {
        public const int Sayi = 4;       // seçilebilir taraf sayısı
        public const int EskiSayi = 3;

        /// <summary>
        /// Full name; any value without its own case, the neutral side included, falls to the
        /// default.
        /// </summary>
        public static string Ad(byte t)
        {
            switch ((Taraf)t)
            {
                case Taraf.Gokboru: return "Gökbörü Birliği";
                case Taraf.Demirkapi: return "Demirkapı Hanlığı";
                case Taraf.Aycinar: return "Ayçınar Cumhuriyeti";
                case Taraf.Bengutas: return "Bengütaş Kurultayı";
                // Karanlık has a name here but no Kimlik or Hikaye text.
                case Taraf.Karanlik: return "Karanlık";
                default: return "Tarafsız";
            }
        }

        /// <summary>Kısa isim (Cumhuriyet/Birliği/Hanlığı/Kurultayı son ekleri olmadan).</summary>
        public static string KisaAd(byte t)
        {
            // Covers the same cases as Ad with the same default, only without the suffixes.
            switch ((Taraf)t)
            {
                case Taraf.Gokboru: return "Gökbörü";
                case Taraf.Demirkapi: return "Demirkapı";
                case Taraf.Aycinar: return "Ayçınar";
                case Taraf.Bengutas: return "Bengütaş";
                case Taraf.Karanlik: return "Karanlık";
                default: return "Tarafsız";
            }
        }

        /// <summary>Tek satırlık kimlik özeti.</summary>
        public static string Kimlik(byte t)
        {
            // Only the four player sides have a summary; Karanlık and every other value return an
            // empty string.
            switch ((Taraf)t)
            {
                case Taraf.Gokboru: return "Hızlı avcılar, keşifçiler";
                case Taraf.Demirkapi: return "Ağır zırh, maden ve tersane";
                case Taraf.Aycinar: return "Bilim, enerji kalkanları";
                case Taraf.Bengutas: return "Yol bilenler, yazıt bekçileri";
                default: return "";
            }
        }

        /// <summary>Kısa hikaye metni.</summary>
        public static string Hikaye(byte t)
        {
            // As in Kimlik, any side other than the four player sides returns an empty string.
            switch ((Taraf)t)
            {
                case Taraf.Gokboru: return "Bozkırın kurt sancağı altında toplanan boylar. Önce onlar yola çıkar, önce onlar görür.";
                case Taraf.Demirkapi: return "Örs başında doğan hanlık. Madeni söker, zırhı döver, kapıyı kimseye açmaz.";
                case Taraf.Aycinar: return "Işığı ölçen, kalkanı ören cumhuriyet. Bilgisi kalkanından sağlamdır.";
                case Taraf.Bengutas: return "Kayıp sanılan dördüncü göç gemisinin torunları. Karanlık'ın ardında yüzyıl dolaştılar; geçtikleri her yolu yeşim taşına kazıdılar.";
                default: return "";
            }
        }

        /// <summary>Oyuncunun seçebileceği taraflardan biri mi (Tarafsız/Karanlık değil).</summary>
        public static bool OyuncuTarafi(byte t) => t >= (byte)Taraf.Gokboru && t <= (byte)Taraf.Bengutas;
    }
}
