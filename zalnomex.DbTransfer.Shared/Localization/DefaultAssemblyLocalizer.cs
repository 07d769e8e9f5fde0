using System;

namespace zalnomex.DbTransfer.Shared.Localization
{
    /// <summary>
    /// Gives the display name of a type (a data connector) through the Translator: the key is the
    /// type's name, e.g. "MsSqlDataConnector" → "SQL Server". Without a translation the type's
    /// name is shown. The lookup happens at each call, so it sees the translations of
    /// Translator.Initialize even when the localizer was handed out before.
    /// </summary>
    public class DefaultAssemblyLocalizer
    {
        public string GetDisplayName(Type type)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            return Translator.Instance.Translate(type.Name);
        }
    }
}
