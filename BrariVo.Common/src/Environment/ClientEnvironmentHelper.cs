/*
 * Reports device details such as manufacturer, model, OS name and version, locale, time zone,
 * local IP and a unique id. Most values come from WMI: each class is queried with SELECT * and
 * every property of every returned object is flattened into a name-to-value dictionary. Each class
 * is queried at most once per process, because lazy properties store the result in static fields
 * shared by all instances. Failed queries produce empty dictionaries, so the public getters return
 * empty strings instead of throwing.
 */
using System.Net;
using System.Linq;
using System.Collections.Generic;
using System.Management;
using System;
using System.Windows.Forms;

namespace BrariVo.Common.Environment
{
    public class ClientEnvironmentHelper : IClientEnvironment
    {
        /// <summary>
        /// Created once per process start and used as the unique id when no hardware UUID is
        /// available, so that fallback changes on every restart.
        /// </summary>
        static readonly string INSTANCE_ID = System.Guid.NewGuid().ToString();

        #region Инициализация кэша атрибутов системы
        /// <summary>
        /// Информация по операционной системе
        /// </summary>
        static Dictionary<string, object> _osInfo = null;

        /// <summary>
        /// Информация по устройству
        /// </summary>
        static Dictionary<string, object> _ComputerInfo = null;

        /// <summary>
        /// Информация по устройству
        /// </summary>
        static Dictionary<string, object> _ComputerSystemProductInfo = null;

        /// <summary>
        /// Информация по видеоадаптеру
        /// </summary>
        static Dictionary<string, object> _VideoInfo = null;
        #endregion

        #region Перечисление свойств доступных из кода

        /// <summary>
        /// Информация по операционной системе
        /// </summary>
        private Dictionary<string, object> OSInfo
        {
            // Queried on first read only; an empty result is cached too, so a failed query is not
            // retried for the rest of the process.
            get
            {
                if (_osInfo == null)
                {
                    _osInfo = GetOSInfo();
                }
                return _osInfo;
            }
        }

        /// <summary>
        /// Информация по устройству
        /// </summary>
        private Dictionary<string, object> ComputerInfo
        {
            get
            {
                if (_ComputerInfo == null)
                {
                    _ComputerInfo = GetComputerInfo();
                }
                return _ComputerInfo;
            }
        }

        /// <summary>
        /// Информация по устройству
        /// </summary>
        private Dictionary<string, object> ComputerSystemProductInfo
        {
            get
            {
                if (_ComputerSystemProductInfo == null)
                {
                    _ComputerSystemProductInfo = GetComputerSystemProductInfo();
                }
                return _ComputerSystemProductInfo;
            }
        }

        /// <summary>
        /// Информация по видеоадаптеру
        /// </summary>
        private Dictionary<string, object> VideoInfo
        {
            get
            {
                if (_VideoInfo == null)
                {
                    _VideoInfo = GetVideoInfo();
                }
                return _VideoInfo;
            }
        }

        /// <summary>
        /// Returns whichever address the resolver lists first for this host, which may be IPv4 or
        /// IPv6, or an empty string when there is none.
        /// </summary>
        public string GetIPAddress()
        {
            var ip = Dns.GetHostAddresses(Dns.GetHostName()).FirstOrDefault();
            if (ip == null)
            {
                return string.Empty;
            }
            return ip.ToString();
        }

        /// <summary>
        /// Информация по ОС
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetOSInfo()
        {
            return GetInfo("Win32_OperatingSystem");
        }

        /// <summary>
        /// Информация по устройству
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetComputerInfo()
        {
            return GetInfo("Win32_ComputerSystem");
        }

        /// <summary>
        /// Информация по видеоадаптеру
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetVideoInfo()
        {
            return GetInfo("Win32_VideoController");
        }

        /// <summary>
        /// Информация по устройству
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, object> GetComputerSystemProductInfo()
        {
            return GetInfo("Win32_ComputerSystemProduct");
        }
        #endregion

        #region Запросы WMI

        /// <summary>
        /// Запрашивает информацию, возвращает словарь
        /// </summary>
        /// <param name="queryName">Имя запроса из кода</param>
        /// <returns></returns>
        private Dictionary<string, object> GetInfo(string queryName)
        {
            // Merges the properties of all returned objects into one dictionary keyed by property
            // name.
            var result = new Dictionary<string, object>();

            var list = this.ExecQuery(queryName);

            if (list != null)
            {
                foreach (PropertyData pd in list)
                {
                    result.Add(pd.Name, pd.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Запрос WMI
        /// </summary>
        /// <param name="queryObject">Из какого "объекта" запрашивать</param>
        private void Drop(string queryObject)
        {
            List<PropertyData> list = ExecQuery(queryObject);

            string.Join(System.Environment.NewLine, list.Select(x => x.Name + ":" + x.Value));
        }

        /// <summary>
        /// Запрос WMI
        /// </summary>
        /// <param name="queryObject">Из какого "объекта" запрашивать</param>
        private ManagementObjectSearcher GetSearcher(string queryObject)
        {
            ManagementObjectSearcher ms = null;
            try
            {
                // The WMI class name is appended to a fixed SELECT * query; callers pass only the
                // class names defined in this class.
                ms = new ManagementObjectSearcher("SELECT * FROM " + queryObject);
            }
            catch (Exception ex)
            {
            }

            // Null here means construction failed; GetResult treats null as an empty result.
            return ms;
        }

        /// <summary>
        /// Запрос WMI
        /// </summary>
        /// <param name="queryObject">Из какого "объекта" запрашивать</param>
        private List<PropertyData> ExecQuery(string queryObject)
        {
            return GetResult(this.GetSearcher(queryObject));
        }

        /// <summary>
        /// Результат выполнения запроса
        /// </summary>
        /// <param name="searcher">Searcher</param>
        /// <returns></returns>
        private List<PropertyData> GetResult(ManagementObjectSearcher searcher)
        {
            List<PropertyData> result = new List<PropertyData>();

            // The searcher is disposed after enumeration; an error while enumerating is swallowed,
            // and the properties collected before it are still returned.
            if (searcher != null)
                using (searcher)
                {
                    try
                    {
                        foreach (ManagementObject mo in searcher.Get())
                        {
                            foreach (PropertyData icpd in mo.Properties)
                            {
                                result.Add(icpd);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }

            return result;
        }
        #endregion

        public object GetManufacturer()
        {
            return GetValue(ComputerInfo, "Manufacturer");
        }

        public object GetModel()
        {
            return GetValue(ComputerInfo, "Model");
        }

        /// <summary>
        /// A missing key gives an empty string instead of throwing.
        /// </summary>
        private string GetValue(Dictionary<string, object> source, string key)
        {
            return source.ContainsKey(key) ? source[key].ToString() : string.Empty;
        }

        public object GetLocale()
        {
            // Uses the Windows Forms culture of the current thread, not a WMI value.
            return Application.CurrentCulture.Name;
        }

        public object GetOSName()
        {
            return GetValue(OSInfo, "Caption");
        }

        public object GetOSVersion()
        {
            return GetValue(OSInfo, "Version");
        }

        public object GetTimeZone()
        {
            return TimeZoneInfo.Local.Id;
        }

        /// <summary>
        /// Prefers the hardware UUID from Win32_ComputerSystemProduct and falls back to the
        /// per-process INSTANCE_ID when it is empty.
        /// </summary>
        public string GetUniqueId()
        {
            var uuid = GetValue(ComputerSystemProductInfo, "UUID");

            if (string.IsNullOrEmpty(uuid))
            {
                return INSTANCE_ID;
            }
            return uuid;
        }

    }
}
