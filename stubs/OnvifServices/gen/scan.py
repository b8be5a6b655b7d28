#!/usr/bin/env python3
"""Reads the callers (060, 059) and lists, per proxy namespace and service contract, the operations
they call and the message shapes they use. Output: ops.json, read by gen.py."""
import re, os, json, sys, glob
ROOT = os.path.abspath(os.path.join(os.path.dirname(__file__), '../../..'))
SRC = sys.argv[1:] or [ROOT + '/060_ONVIFCommunicationLayer/src']
CONTRACTS = {  # contract -> (latest sub-namespace, xml namespace of its messages)
 'Device': ('Device', 'http://www.onvif.org/ver10/device/wsdl'),
 'Media': ('Media', 'http://www.onvif.org/ver10/media/wsdl'),
 'Media2': ('Media2', 'http://www.onvif.org/ver20/media/wsdl'),
 'PTZ': ('PTZ', 'http://www.onvif.org/ver20/ptz/wsdl'),
 'ImagingPort': ('Imaging', 'http://www.onvif.org/ver20/imaging/wsdl'),
 'DeviceIOPort': ('DeviceIO', 'http://www.onvif.org/ver10/deviceIO/wsdl'),
 'RecordingPort': ('Recording', 'http://www.onvif.org/ver10/recording/wsdl'),
 'ReplayPort': ('Replay', 'http://www.onvif.org/ver10/replay/wsdl'),
 'SearchPort': ('Search', 'http://www.onvif.org/ver10/search/wsdl'),
 'EventPortType': ('Event', 'http://www.onvif.org/ver10/events/wsdl'),
 'PullPointSubscription': ('Event', 'http://www.onvif.org/ver10/events/wsdl'),
 'SubscriptionManager': ('Event', 'http://docs.oasis-open.org/wsn/b-2'),
 'PausableSubscriptionManager': ('Event', 'http://docs.oasis-open.org/wsn/b-2'),
 'NotificationProducer': ('Event', 'http://docs.oasis-open.org/wsn/b-2'),
 'NotificationConsumer': ('Event', 'http://docs.oasis-open.org/wsn/b-2'),
 'CreatePullPoint': ('Event', 'http://docs.oasis-open.org/wsn/b-2'),
 'PullPoint': ('Event', 'http://docs.oasis-open.org/wsn/b-2'),
}
ops = {}   # (ns, contract) -> {op: {r1, ra, qa}}
def removed(base):
  """files the part's project leaves out of its compile (repeats)"""
  out = set()
  for proj in glob.glob(os.path.dirname(base) + '/*.csproj'):
    for m in re.finditer(r'Compile Remove="([^"]+)"', open(proj).read()):
      out |= {os.path.normpath(os.path.join(os.path.dirname(base), p)) for p in m.group(1).split(';')}
  return out

def main():
 for base in SRC:
  skip = removed(base)
  for f in glob.glob(base + '/**/*.cs', recursive=True):
   if os.path.normpath(f) in skip: continue
   if True:
    t = open(f, encoding='utf-8-sig').read()
    t = re.sub(r'/\*.*?\*/', '', re.sub(r'//[^\n]*', '', t), flags=re.S)   # comments say nothing
    # a file may hold several client classes: each is read for its own contract
    for t in re.split(r'(?=\bpublic\s+(?:partial\s+)?class\s+\w+ClientC[cC][rR]\b)', t):
      scan_text(f, t)

def scan_text(f, t):
    if 'OnvifServiceReferencesVer11' in f: ns = 'OnvifServicesVer11.OnvifServiceReferencesVer11'
    elif 'OnvifServiceReferencesSoap' in f: ns = 'OnvifServicesSoap.OnvifServiceReferencesSoap'
    else: ns = None
    chans = [c for c in re.findall(r'\b(\w+)Channel\b', t) if c in CONTRACTS]
    if not chans:
      # no channel named: the contract of the client class the file is a piece of
      m = re.search(r'partial class (\w+?)ClientC[cC][rR]\b', t)
      if m and m.group(1) in CONTRACTS: chans = [m.group(1)]
    if not chans: return
    # the contract whose factory the file builds; ties: most used
    c = max(set(chans), key=chans.count)
    n = ns or 'OnvifServicesLatest.' + CONTRACTS[c][0]
    found = set(re.findall(r'\bBegin(\w+)\(', t)) | set(re.findall(r'[Cc]hannel\)?\.(?!Begin|End|Close|Abort|Open|Create)(\w+)\(\s*request', t))
    found |= set(re.findall(r'(?<![.\w])(?:[\w.]+\.)?([A-Z]\w+?)Request\b', t))
    found |= set(re.findall(r'\bProxy\.(\w+)\(', t))
    d = ops.setdefault(n + '|' + c, {})
    for o in found:
      if o in ('Get', 'Set', ''): continue
      e = d.setdefault(o, {})
      if re.search(r'(?<![\w.])' + o + r'Response1\b|[A-Z]\w*\.' + o + r'Response1\b', t): e['r1'] = True
      if re.search(r'(?<![\w.])[a-z_]\w*\.' + o + r'Response1\b', t): e['ra'] = True
      if re.search(r'(?<![\w.])(?:result|response1?|r)\??\.' + o + r'Response\b(?!1)', t): e['r1'] = True
    # a wrapper that takes a body type named otherwise (Media2: GetConfiguration), or message
    # names that svcutil numbered because another service has an operation of that name
    for m in re.finditer(r'Ccr\s*\(\s*(?:[\w]+\.)*(\w+)\s+request\s*\)(?:(?!Ccr\s*\().){0,900}?new\s+(?:\w+\.)*(\w+?)Request(\d?)\s*\(\s*request\s*\)', t, re.S):
      body, o, num = m.groups()
      e = d.setdefault(o, {})
      if body != o: e['body'] = body
      if num: e['req'] = o + 'Request' + num
    for m in re.finditer(r'(?<![.\w])([A-Z]\w+?)Request(\d)\b', t):
      d.setdefault(m.group(1), {})['req'] = m.group(1) + 'Request' + m.group(2)
if __name__ == '__main__': main()
if __name__ == '__main__':
 json.dump(ops, open(os.path.join(os.path.dirname(__file__), 'ops.json'), 'w'), indent=1, sort_keys=True)
if __name__ == '__main__':
 for k, v in sorted(ops.items()): print(k, len(v), sum(1 for x in v.values() if x.get('r1')), sum(1 for x in v.values() if x.get('ra')))
