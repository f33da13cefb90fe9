/*
 * Holds the shop's fixed economy data and the helpers that compute rewards, tiers and price texts.
 * Magaza builds its built-in product table once in a static initializer, while Urunler, Urun and
 * GorevlerTamamKristal read Icerik.Simdi on each call and so follow whatever content is current.
 * SezonKarti turns a season score into a tier and a tier into a reward, either from content or
 * from a built-in formula. Metin turns a reward into display text and resolves cosmetic numbers
 * through Magaza.Urun. Kultur supplies the number formatting used by prices and reward text, with
 * a dot between thousands and a comma before decimals.
 */
namespace Miteria.Ortak
{
    /// <summary>
    /// Mağaza: kristal paketleri, ürünler, giriş ve seviye ödülleri.
    /// </summary>
    public static class Magaza
    {
        public const string Birim = "Kristal";

        // --- Öncü Üyelik ---
        public const double UyelikDeneyim = 1.25;
        public const double UyelikKredi = 1.25;
        public const int UyelikTavanEkSn = 7200;
        /// <summary>
        /// UyelikGunlukKristal also supplies the day-3 crystals and the day-5 Zegronit amount in
        /// GirisOdulu, so changing it changes the login calendar too.
        /// </summary>
        public const int UyelikGunlukKristal = 10;
        public const double HizlandiriciCarpani = 1.5;

        /// <summary>Görev panosunun tamamı için kristal ödülü; içerikten okunur.</summary>
        public static int GorevlerTamamKristal => Icerik.Simdi.Gorev.TamamKristal;

        /// <summary>Giriş takvimi: gün % 7 → ödül.</summary>
        public static readonly string[] GirisOdulMetni = {
            "5.000 kredi", "5 Kristal", "10.000 kredi", "10 Kristal",
            "1 saat deneyim ×1,5", "15.000 kredi + 10 Zegronit", "25 Kristal" };
        /// <summary>
        /// Maps a day counter onto the seven-day calendar whose texts are in GirisOdulMetni. Each
        /// case pays one reward kind, except day 5, which pays credits and Zegronit together.
        /// Example: gun = 10 gives 10 % 7 = 3, so kristal = 10 and the other outputs stay 0.
        /// </summary>
        public static void GirisOdulu(int gun, out long kredi, out int kristal, out int zegronit, out int hizSaat)
        {
            // All outputs start at zero so each case only sets what it pays. In C# a negative gun
            // gives a negative remainder, which lands in default and pays nothing.
            kredi = 0; kristal = 0; zegronit = 0; hizSaat = 0;
            switch (gun % 7)
            {
                case 0: kredi = 5_000; break;
                case 1: kristal = 5; break;
                case 2: kredi = 10_000; break;
                case 3: kristal = UyelikGunlukKristal; break;
                // hizSaat counts hours of the ×1,5 boost; GirisOdulMetni labels this day as a
                // deneyim boost.
                case 4: hizSaat = 1; break;
                case 5: kredi = 15_000; zegronit = UyelikGunlukKristal; break;
                case 6: kristal = 25; break;
                default: break;
            }
        }

        // --- Seviye atlama ödülü ---
        public static int SeviyeKristali(int yeniSeviye) => 2 * yeniSeviye;

        // --- Kristal paketleri: ilk alımda kristal miktarı 2 kat ---
        public static readonly KristalPaketi[] Paketler = {
            new KristalPaketi { No = 1, Kristal = 100,  Bonus = 0,    FiyatKurus = 2999 },
            new KristalPaketi { No = 2, Kristal = 500,  Bonus = 50,   FiyatKurus = 13999 },
            new KristalPaketi { No = 3, Kristal = 1000, Bonus = 150,  FiyatKurus = 26999, Etiket = "EN ÇOK SATAN" },
            new KristalPaketi { No = 4, Kristal = 2500, Bonus = 500,  FiyatKurus = 64999 },
            new KristalPaketi { No = 5, Kristal = 5000, Bonus = 1500, FiyatKurus = 124999, Etiket = "EN İYİ DEĞER" },
        };
        /// <summary>
        /// Only the base Kristal is doubled on a first purchase; Bonus is added once. Example:
        /// package 3 gives 1000 * 2 + 150 = 2150 on the first buy and 1000 + 150 = 1150 afterwards.
        /// </summary>
        public static int PaketKristali(KristalPaketi p, bool ilkAlim) => p.Kristal * (ilkAlim ? 2 : 1) + p.Bonus;
        /// <summary>
        /// Linear search by No over the built-in package array; returns null when no package has
        /// that number.
        /// </summary>
        public static KristalPaketi Paket(int no)
        {
            foreach (KristalPaketi p in Paketler) if (p.No == no) return p;
            return null;
        }

        /// <summary>Mağaza kimliğine göre paket.</summary>
        public static KristalPaketi PaketMagazadan(string kimlik)
        {
            // Compares MagazaKimligi with the given id by string equality and returns the first
            // match, or null when none matches. The package initializers above set no
            // MagazaKimligi.
            foreach (KristalPaketi p in Paketler)
                if (p.MagazaKimligi == kimlik) return p;
            return null;
        }

        /// <summary>
        /// Splits a price in kuruş into whole lira and a two-digit remainder. Example: 124999 gives
        /// Sayi(1249) = "1.249" and 99, so "1.249,99 TL"; 2999 gives "29,99 TL".
        /// </summary>
        public static string Fiyat(int kurus) => Kultur.Sayi(kurus / 100) + "," + (kurus % 100).ToString("00") + " TL";

        // --- Mağaza ürünleri: tablo içerikten gelir ---
        public static MagazaUrunu[] Urunler => Icerik.Simdi.Urunler;

        /// <summary>Yerleşik ürün tablosu.</summary>
        public static readonly MagazaUrunu[] Varsayilanlar = Olustur();

        /// <summary>
        /// Builds the built-in table once, from the static initializer of Varsayilanlar. Numbers
        /// are grouped by kind: memberships 1–5, boosters 11–16, credits 21–23, keys 31–33, season
        /// card 41, paints 101–107, lasers 201–206 and trails 301–305. The zero-price season items
        /// 151, 251 and 351 are the ones SezonKarti.VarsayilanOdul hands out at paid tiers 40, 10
        /// and 20.
        /// </summary>
        private static MagazaUrunu[] Olustur()
        {
            var l = new System.Collections.Generic.List<MagazaUrunu>();

            // --- Öncü Üyelik ---
            string uyelikAcik = "Lazerler 2 kat sık ateşler · roketler otomatik ateşlenir · OTO: dokun, ateş başlasın · +%25 deneyim ve kredi · günlük tavan 5 saat · her gün 10 Kristal · adında Öncü yıldızı";
            // SureSaat is the membership length in hours, the day count times 24: 7 days gives 168
            // and 365 days gives 8760.
            MagazaUrunu u = U( 1, MagazaTuru.Uyelik, "Öncü Üyelik · 7 gün", uyelikAcik, 250); u.SureSaat = 168; l.Add(u);
            u = U( 2, MagazaTuru.Uyelik, "Öncü Üyelik · 30 gün", uyelikAcik, 750); u.SureSaat = 720; l.Add(u);
            u = U( 3, MagazaTuru.Uyelik, "Öncü Üyelik · 90 gün", uyelikAcik, 2000); u.SureSaat = 2160; l.Add(u);
            u = U( 4, MagazaTuru.Uyelik, "Öncü Üyelik · 180 gün", uyelikAcik, 3500); u.SureSaat = 4320; l.Add(u);
            u = U( 5, MagazaTuru.Uyelik, "Öncü Üyelik · 365 gün", uyelikAcik, 7000); u.SureSaat = 8760; l.Add(u);

            // --- Hızlandırıcılar ---
            string[] hizAd = { "Deneyim", "Kredi", "Onur" };
            // Each pass adds a 1-hour and a 24-hour boost for one kind, so the numbers interleave:
            // i = 0 gives 11 and 12, i = 1 gives 13 and 14, i = 2 gives 15 and 16. Alt stores i,
            // the index into hizAd, which has the same order as the HizTuru labels in
            // SezonKarti.Metin (0 deneyim, 1 kredi, 2 onur).
            for (byte i = 0; i < 3; i++)
            {
                u = U((ushort)(11 + i * 2), MagazaTuru.Hizlandirici, hizAd[i] + " ×1,5 · 1 saat", "Karanlık ve pilot zaferlerinden " + hizAd[i].ToLowerInvariant() + " kazancı %50 artar. Süreler üst üste eklenir.", 25); u.Alt = i; u.SureSaat = 1; l.Add(u);
                u = U((ushort)(12 + i * 2), MagazaTuru.Hizlandirici, hizAd[i] + " ×1,5 · 24 saat", "Karanlık ve pilot zaferlerinden " + hizAd[i].ToLowerInvariant() + " kazancı %50 artar. Süreler üst üste eklenir.", 250); u.Alt = i; u.SureSaat = 24; l.Add(u);
            }

            // --- Kredi paketi ---
            u = U(21, MagazaTuru.Kredi, "100.000 kredi", "Hangara anında eklenir.", 50); u.Miktar = 100_000; l.Add(u);
            // Miktar is the credit amount granted and the last U argument is the price in
            // crystals, here 600.000 credits for 250.
            u = U(22, MagazaTuru.Kredi, "600.000 kredi", "Hangara anında eklenir.", 250); u.Miktar = 600_000; l.Add(u);
            u = U(23, MagazaTuru.Kredi, "3.000.000 kredi", "Hangara anında eklenir.", 750); u.Miktar = 3_000_000; l.Add(u);

            // --- Yarık anahtarları ---
            string[] anahtarAdi = { "Alfa", "Beta", "Gama" };
            int[] anahtarFiyati = { 50, 100, 200 };
            // Alt 0, 1 and 2 select Alfa, Beta and Gama; the price comes from anahtarFiyati at the
            // same index.
            for (byte i = 0; i < 3; i++)
            {
                u = U((ushort)(31 + i), MagazaTuru.Anahtar, anahtarAdi[i] + " yarık anahtarı", "Bir " + anahtarAdi[i] + " yarığı açar (mağazada krediyle ve madenle de alınır).", anahtarFiyati[i]); u.Alt = i; l.Add(u);
            }

            // The season card sets no duration, Alt or amount; its 40 tiers are defined by
            // SezonKarti.
            l.Add(U(41, MagazaTuru.SezonKarti, "Sezon Kartı", "Bu sezonun ücretli ödül yolunu açar: 40 kademe, sezona özel görünümler, hızlandırıcılar ve 300 Kristal geri.", 1000));

            // --- Kozmetik: Boya (gövde tonu + ışık; herkes görür), Lazer ve İz renkleri (herkes görür) ---
            Boya(l,101,"Gece Mavisi",0x3AA8FF,0x7F93B8,300);
            Boya(l,102,"Kor Kızıl",0xFF4A2A,0xB08A86,300);
            Boya(l,103,"Zümrüt",0x2DFFA0,0x86A898,300);
            Boya(l,104,"Mor Tufan",0xB062FF,0x9A8AB4,300);
            Boya(l,105,"Altın Çağ",0xFFC542,0xC8B48A,450);
            Boya(l,106,"Buz",0xBFF4FF,0xD8E6F0,450);
            Boya(l,107,"Gölge Cephesi",0xFF2A6A,0x4A4452,600);
            // A price of 0 marks a season reward item. It shares the Boya kind with the shop
            // paints and is found by its number, here 151, when a season reward is shown.
            Boya(l,151,"Sezon I · Şafak",0xFF9A3C,0xE0D2C0,0);   // ödül
            Renkli(l,201,MagazaTuru.LazerRengi,"Kızıl lazer",0xFF3B30,200);
            Renkli(l,202,MagazaTuru.LazerRengi,"Yeşil lazer",0x39FF6A,200);
            Renkli(l,203,MagazaTuru.LazerRengi,"Altın lazer",0xFFD23A,250);
            Renkli(l,204,MagazaTuru.LazerRengi,"Mor lazer",0xC25BFF,250);
            Renkli(l,205,MagazaTuru.LazerRengi,"Beyaz plazma",0xF4F8FF,300);
            Renkli(l,206,MagazaTuru.LazerRengi,"Gölge lazeri",0xFF2A8A,400);
            // Zero-price season laser, handed out as cosmetic 251 at paid tier 10.
            Renkli(l,251,MagazaTuru.LazerRengi,"Sezon I lazeri",0xFF8A2A,0);
            Renkli(l,301,MagazaTuru.IzRengi,"Kızıl motor izi",0xFF4A3A,150);
            Renkli(l,302,MagazaTuru.IzRengi,"Yeşil motor izi",0x4AFF8A,150);
            Renkli(l,303,MagazaTuru.IzRengi,"Altın motor izi",0xFFC84A,200);
            Renkli(l,304,MagazaTuru.IzRengi,"Mor motor izi",0xB86AFF,200);
            Renkli(l,305,MagazaTuru.IzRengi,"Beyaz motor izi",0xF0F6FF,250);
            // Zero-price season trail, handed out as cosmetic 351 at paid tier 20.
            Renkli(l,351,MagazaTuru.IzRengi,"Sezon I izi",0xFF9A3C,0);
            return l.ToArray();
        }

        /// <summary>
        /// Adds a paint item that stores both Renk and Ton, appends "boyası" to the name and uses
        /// one shared description.
        /// </summary>
        private static void Boya(System.Collections.Generic.List<MagazaUrunu> l,ushort no,string ad,uint renk,uint ton,int kristal)
        { MagazaUrunu u=U(no,MagazaTuru.Boya,ad+" boyası","Bütün gemilerinin gövde tonu ve ışıkları değişir; herkes görür.",kristal); u.Renk=renk; u.Ton=ton; l.Add(u); }
        /// <summary>
        /// Adds a laser or trail colour and sets only Renk. Any type other than LazerRengi receives
        /// the engine-trail description.
        /// </summary>
        private static void Renkli(System.Collections.Generic.List<MagazaUrunu> l,ushort no,MagazaTuru t,string ad,uint renk,int kristal)
        { MagazaUrunu u=U(no,t,ad,t==MagazaTuru.LazerRengi?"Lazer atımların ve eşlikçi atışları bu renkte; herkes görür.":"Motor alevin ve izin bu renkte; herkes görür.",kristal); u.Renk=renk; l.Add(u); }
        /// <summary>
        /// Common constructor for every table entry; callers fill in the type-specific fields after
        /// it returns.
        /// </summary>
        private static MagazaUrunu U(ushort no, MagazaTuru t, string ad, string acik, int kristal)
        {
            return new MagazaUrunu { No = no, Tur = t, Ad = ad, Aciklama = acik, Kristal = kristal };
        }

        /// <summary>
        /// True only for the three colour kinds Boya, LazerRengi and IzRengi.
        /// </summary>
        public static bool Kozmetik(MagazaTuru t) => t == MagazaTuru.Boya || t == MagazaTuru.LazerRengi || t == MagazaTuru.IzRengi;
        /// <summary>
        /// Searches Urunler, the content table, not Varsayilanlar, so Metin's cosmetic names follow
        /// current content; returns null when the number is absent.
        /// </summary>
        public static MagazaUrunu Urun(int no)
        {
            foreach (MagazaUrunu u in Urunler) if (u.No == no) return u;
            return null;
        }
    }

    // --- Sezon kartı: ücretsiz ve ücretli ödül yolu ---
    // Yollar içerikten gelir (SezonUcretsiz/SezonUcretli).
    public static class SezonKarti
    {
        public const int Kademe = 40;
        public const long KademePuani = 12000;
        /// <summary>
        /// Integer division counts full tiers, then the result is capped at Kademe. Example: 30000
        /// points give 30000 / 12000 = 2, and 600000 give 50, capped to 40. There is no lower cap,
        /// so -12000 gives -1.
        /// </summary>
        public static int UlasilanKademe(long sezonPuani) => (int)System.Math.Min(Kademe, sezonPuani / KademePuani);

        /// <summary>İçerikteki yoldan kademe ödülü; aralık dışında boş ödül.</summary>
        public static SezonOdulu Odul(int kademe, bool ucretli)
        {
            // Icerik.Simdi is read once, so the track choice and its length come from the same
            // IcerikAnlik instance.
            IcerikAnlik icerik = Icerik.Simdi;
            SezonOdulu[] yol = ucretli ? icerik.SezonUcretli : icerik.SezonUcretsiz;
            // Tiers are 1-based. Tier 0, a negative tier or one past the track's end gets an empty
            // reward whose HizTuru = -1 means no boost, and Metin renders it as an empty string.
            if (kademe < 1 || kademe > yol.Length) return new SezonOdulu { HizTuru = -1 };
            return yol[kademe - 1];
        }

        /// <summary>Varsayılan ödül yolu.</summary>
        public static SezonOdulu VarsayilanOdul(int kademe, bool ucretli)
        {
            // HizTuru starts at -1 so that a reward without a boost is skipped by Metin's HizTuru
            // >= 0 check.
            var o = new SezonOdulu { HizTuru = -1 };
            if (!ucretli)
            {
                // Free track: every fifth tier gives 10 crystals (50 at tier 40), tiers ending in
                // 3 or 8 give one key, and the rest give credits. Example: tier 7 gives 4000 + 7 *
                // 500 = 7500.
                if (kademe % 5 == 0) o.Kristal = kademe == 40 ? 50 : 10;
                else if (kademe % 5 == 3) o.Anahtar = 1;
                else o.Kredi = 4000 + kademe * 500;
                // Tier 20 also gets a one-hour deneyim boost on top of its 10 crystals.
                if (kademe == 20) { o.HizTuru = 0; o.HizSaat = 1; }
                return o;
            }
            // Paid tiers 10, 20 and 40 give the zero-price season cosmetics 251, 351 and 151.
            // These cases return early, so the % 4 rules below never apply to them.
            switch (kademe)
            {
                case 10: o.Kozmetik = 251; return o;
                case 20: o.Kozmetik = 351; return o;
                case 40: o.Kozmetik = 151; o.Kristal = 60; return o;
            }
            // Other paid tiers cycle by tier % 4. A remainder of 0 gives 30 crystals. A remainder
            // of 1 gives a 2-hour boost of kind (tier / 4) % 3, so tier 5 is 1 (kredi) and tier 9
            // is 2 (onur). A remainder of 2 gives 20000 + tier * 2500 credits, 35000 at tier 6. A
            // remainder of 3 gives 1 + tier / 15 keys: 1 at tier 3, 3 at tier 31.
            if (kademe % 4 == 0) o.Kristal = 30;
            else if (kademe % 4 == 1) { o.HizTuru = (sbyte)((kademe / 4) % 3); o.HizSaat = 2; }
            else if (kademe % 4 == 2) o.Kredi = 20000 + kademe * 2500;
            else o.Anahtar = 1 + kademe / 15;
            return o;
        }

        /// <summary>
        /// Appends one part for each field that is set, in a fixed order, and joins the parts with
        /// " + ". A reward with nothing set yields an empty string.
        /// </summary>
        public static string Metin(SezonOdulu o)
        {
            var p = new System.Collections.Generic.List<string>();
            if (o.Kristal > 0) p.Add(o.Kristal + " Kristal");
            if (o.Kredi > 0) p.Add(Kultur.Sayi(o.Kredi) + " kredi");
            // Any HizTuru other than 0 or 1 is shown as onur.
            if (o.HizTuru >= 0) p.Add(o.HizSaat + " sa " + (o.HizTuru == 0 ? "deneyim" : o.HizTuru == 1 ? "kredi" : "onur") + " ×1,5");
            // Keys are always labelled as Alfa keys, whatever the count.
            if (o.Anahtar > 0) p.Add(o.Anahtar + " Alfa anahtarı");
            // Falls back to the generic "görünüm" label when the number is not in the current
            // product table.
            if (o.Kozmetik != 0) { MagazaUrunu u = Magaza.Urun(o.Kozmetik); p.Add(u != null ? u.Ad : "görünüm"); }
            return string.Join(" + ", p);
        }
    }

    // --- Sayı biçimleri: binlik ayırıcı nokta, ondalık ayırıcı virgül ---
    public static class Kultur
    {
        /// <summary>
        /// Writes the digits of the absolute value and inserts a dot whenever the count of digits
        /// still to write is a multiple of three. Example: 1234567 has 7 digits, so dots go before
        /// index 1 (6 left) and index 4 (3 left), giving "1.234.567". The sign is added back at the
        /// end. Math.Abs throws OverflowException for long.MinValue.
        /// </summary>
        public static string Sayi(long n)
        {
            string s = System.Math.Abs(n).ToString(System.Globalization.CultureInfo.InvariantCulture);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (i > 0 && (s.Length - i) % 3 == 0) sb.Append('.');
                sb.Append(s[i]);
            }
            return (n < 0 ? "-" : "") + sb.ToString();
        }

        /// <summary>
        /// Keeps up to two decimals and drops trailing zeros, then turns the invariant dot into a
        /// comma: 1.5 gives "1,5", 1.256 gives "1,26" and 2.0 gives "2". No thousands separator is
        /// added.
        /// </summary>
        public static string Ondalik(double v) => v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture).Replace('.', ',');
    }
}
