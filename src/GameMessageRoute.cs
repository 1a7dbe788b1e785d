/*
 * Builds a table from numeric message IDs to destination URLs out of an XML string, and answers
 * which URL a message goes to. Initialize must run before GetURL and replaces the shared Inst. The
 * root's name attribute becomes the fallback URL, and each child's name becomes the URL for the
 * IDs written as text in its own children.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

/// <summary>
/// 游戏消息决定发往哪里
/// </summary>
public class GameMessageRoute
{
    private string m_DefulatURL;
    private Dictionary<ushort, string> m_Route = new Dictionary<ushort, string>();
    public static GameMessageRoute Inst;

    public static void Initialize(string routeXML)
    {
        Inst = new GameMessageRoute();

        SecurityParser securityParser = new SecurityParser();
        securityParser.LoadXml(routeXML);
        SecurityElement rootElem = securityParser.ToXml();
        // When parsing yields no root, Inst keeps an empty table and a null default, so GetURL
        // returns null for every ID.
        if (rootElem == null)
        {
            return;
        }

        Inst.m_DefulatURL = rootElem.Attribute("name");

        if (rootElem.Children == null)
        {
            return;
        }

        foreach (SecurityElement urlElem in rootElem.Children)
        {
            if (urlElem.Children == null)
            {
                continue;
            }
            string url = urlElem.Attribute("name");

            foreach (SecurityElement msgElem in urlElem.Children)
            {
                ushort id;
                if (!ushort.TryParse(msgElem.Text, out id))
                {
                    continue;
                }

                // If an ID is listed more than once, the first URL read wins. Text that is not an
                // integer from 0 to 65535 is skipped by the check above.
                if(Inst.m_Route.ContainsKey(id))
                {
                    continue;
                }
                Inst.m_Route.Add(id, url);
            }
        }
    }

    public string GetURL(ushort msgID)
    {
        string url;

        if (m_Route.TryGetValue(msgID, out url))
        {
            return url;
        }

        return m_DefulatURL;
    }
}
