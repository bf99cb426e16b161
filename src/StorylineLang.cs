/*
 * Serializable story text: a description plus a list of answer and result string pairs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SimpleJSON;

[Serializable]
public struct StorylineLang
{
    public string Desc;
    public List<StorylineLangRes> result;
}

[Serializable]
public struct StorylineLangRes
{
    public string ans;
    public string res;
}
