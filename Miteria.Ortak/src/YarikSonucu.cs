/*
 * YarikSonucu defaults to Suruyor and AtisTuru to Lazer, since both take implicit zero-based
 * values.
 */
namespace Miteria.Ortak;

public enum YarikSonucu : byte { Suruyor, Kazanildi, Kaybedildi }
public enum AtisTuru : byte { Lazer, Fuze, Alan, Kapi }
