#!/usr/bin/env python3
# Stand-in for the CYTARIX logistics service (not available here). Answers the calls the batch
# programs make: the tenant check, the API key check, and the XML service's ship, carrier code
# translation and label requests.
# Usage: cytarix_standin.py PORT USERNAME APIKEY CARRIER_TABLE_CSV
import csv
import sys
import threading
import uuid
import xml.etree.ElementTree as ET
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, unquote, urlsplit

PORT, USERNAME, APIKEY, TABLE = int(sys.argv[1]), sys.argv[2], sys.argv[3], sys.argv[4]
with open(TABLE, newline='') as f:
    CARRIERS = {row['CarrierCode']: row for row in csv.DictReader(f)}

REQUIRED = ['CarrierCode', 'Packages/Package/Weight', 'Receiver/CompanyName', 'Receiver/Street',
            'Receiver/City', 'Receiver/Region', 'Receiver/PostalCode', 'Receiver/Country']
counter = [1000]
lock = threading.Lock()


def next_id():
    with lock:
        counter[0] += 1
        return counter[0]


def text(doc, path):
    node = doc.find(path)
    return (node.text or '').strip() if node is not None else ''


def element(parent, tag, value=None):
    node = ET.SubElement(parent, tag)
    if value is not None:
        node.text = str(value)
    return node


def response(root_tag, code, description):
    root = ET.Element(root_tag)
    status = element(root, 'Status')
    element(status, 'Code', code)
    element(status, 'Description', description)
    return root


def label_output(parent):
    output = element(element(parent, 'Labels'), 'Output')
    element(output, 'Type', 1)
    element(output, 'Guid', uuid.uuid4())


def ship(doc):
    problems = []
    if text(doc, 'UserName') != USERNAME:
        problems.append('UserName is not a user of this tenant')
    problems += ['%s is required' % p for p in REQUIRED if not text(doc, p)]
    weight = text(doc, 'Packages/Package/Weight')
    try:
        weight = float(weight)
        if weight <= 0:
            problems.append('Weight must be above 0')
    except ValueError:
        if weight:
            problems.append('Weight must be a number')
    code = text(doc, 'CarrierCode')
    if code and not text(doc, 'Carrier') and code not in CARRIERS:
        problems.append("Unknown carrier code '%s'" % code)
    if problems:
        return response('TelrinoShipResponse', 0, '; '.join(problems))

    root = response('TelrinoShipResponse', 1, 'Shipment created')
    shipment = next_id()
    element(root, 'ShipmentID', shipment)
    element(root, 'Weight', text(doc, 'Packages/Package/Weight'))
    shipping = round(5 + 1.5 * weight, 2)
    for group, factor in (('Shipping', 1.0), ('Customer', 1.2)):
        charges = element(root, group)
        element(charges, 'ShippingCharge', '%.2f' % (shipping * factor))
        element(charges, 'AccessorialCharge', '%.2f' % (2.5 * factor))
        element(charges, 'TotalCharge', '%.2f' % ((shipping + 2.5) * factor))
    receiver = element(root, 'Receiver')
    for name in ('CompanyName', 'Street', 'City', 'Region', 'PostalCode', 'Country'):
        element(receiver, name, text(doc, 'Receiver/' + name))
    element(receiver, 'RegionName', text(doc, 'Receiver/Region'))
    element(receiver, 'CountryName', text(doc, 'Receiver/Country'))
    package = element(element(root, 'Packages'), 'Package')
    element(package, 'PackageID', next_id())
    element(package, 'WayBillNumber', 'WB%09d' % shipment)
    element(package, 'ShipperReference', text(doc, 'Packages/Package/ShipperReference'))
    element(package, 'PackageReference', text(doc, 'Packages/Package/PackageReference'))
    label_output(package)
    return root


def translate(doc):
    row = CARRIERS.get(text(doc, 'CustomCarrierCode')) if text(doc, 'UserName') == USERNAME else None
    root = response('TelrinoCodeTranslationResponse', 1 if row else 0,
                    'Translated' if row else "Unknown carrier code '%s'" % text(doc, 'CustomCarrierCode'))
    for name in ('Carrier', 'ServiceType', 'PackageType', 'BillingPayerType'):
        element(root, name, row[name] if row else '')
    return root


def label(doc):
    if text(doc, 'UserName') != USERNAME:
        return response('TelrinoLabelResponse', 0, 'UserName is not a user of this tenant')
    root = response('TelrinoLabelResponse', 1, 'Placeholder label created')
    label_output(root)
    return root


HANDLERS = {'TelrinoShipRequest': ship, 'TelrinoCodeTranslationRequest': translate, 'TelrinoLabelRequest': label}


class Handler(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def reply(self, status, body=b''):
        self.send_response(status)
        self.send_header('Content-Type', 'text/xml; charset=utf-8')
        self.send_header('Content-Length', str(len(body)))
        self.end_headers()
        self.wfile.write(body)

    def route(self):
        url = urlsplit(self.path)
        return unquote(url.path), parse_qs(url.query).get('apiKey', [''])[0]

    def do_GET(self):
        path, key = self.route()
        if path == '/':
            self.reply(200)
        elif path == '/Logistics Server/Server':
            self.reply(200 if key == APIKEY else 401)
        else:
            self.reply(404)

    def do_POST(self):
        path, key = self.route()
        body = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        if path != '/Logistics Server/XmlService.aspx':
            return self.reply(404)
        if key != APIKEY:
            return self.reply(401)
        try:
            doc = ET.fromstring(body)
        except ET.ParseError:
            return self.reply(400)
        handler = HANDLERS.get(doc.tag)
        if handler is None:
            return self.reply(400)
        self.reply(200, ET.tostring(handler(doc), encoding='utf-8', xml_declaration=True))

    def log_message(self, format, *args):
        sys.stderr.write('cytarix %s\n' % (format % args))


ThreadingHTTPServer(('127.0.0.1', PORT), Handler).serve_forever()
